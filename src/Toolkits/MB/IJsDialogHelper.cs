/*
 * Contract for page dialogs supplied by the host; the nullable results allow a no-answer outcome,
 * and Prompt passes its text back through result.
 */
namespace NortaRix.Lib.WPF.Toolkits.MB
{
    /// <summary>
    /// 网页的alert、confirm、prompt对话框，由应用通过MiniblinkBrowser.SetJsDialogHelper传入
    /// </summary>
    public interface IJsDialogHelper
    {
        void Alert(string msg, string url);

        bool? Confirm(string msg, string url);

        bool? Prompt(string msg, string defaultResult, string url, ref string result);
    }
}
