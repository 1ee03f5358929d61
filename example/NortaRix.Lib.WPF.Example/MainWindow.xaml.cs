/*
 * Main window of the example, given a new MainViewModel as its DataContext once its XAML is
 * loaded.
 */
using System.Windows;

namespace NortaRix.Lib.WPF.Example
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = new MainViewModel();
        }
    }
}
