/*
 * Lets WPF code switch the input method of the hosted WinForms control off or back with one
 * property: true sets the child's ImeMode to Disable, false to NoControl.
 */
using System.Windows.Forms.Integration;

namespace NortaRix.Lib.WPF.Toolkits
{
    /// <summary>
    /// 可关闭输入法的WindowsFormsHost
    /// </summary>
    public class WindowsFormsHostEx : WindowsFormsHost
    {
        private bool m_IsImeOff;

        /// <summary>
        /// 是否关闭所承载控件的输入法
        /// </summary>
        public bool IsImeOff
        {
            get { return m_IsImeOff; }
            set
            {
                m_IsImeOff = value;
                // Only the current Child is changed; a child assigned later keeps its own ImeMode
                // until IsImeOff is set again.
                if (Child != null)
                {
                    Child.ImeMode = value ? System.Windows.Forms.ImeMode.Disable : System.Windows.Forms.ImeMode.NoControl;
                }
            }
        }
    }
}
