/*
 * Starts the example app: after base startup it initializes the UI helper with the app title, then
 * shows a start toast.
 */
using NortaRix.Lib.WPF.Helpers;
using System.Windows;

namespace NortaRix.Lib.WPF.Example
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            UIHelper.Initialize("NortaRix Example");
            UIHelper.ShowToast("The example has started.");
        }
    }
}
