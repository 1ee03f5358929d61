/*
 * Win32 SystemParametersInfo imported under a setter name with pvParam passed as a uint;
 * SetLastError lets Marshal.GetLastWin32Error report a false result.
 */
using System.Runtime.InteropServices;

namespace NortaRix.Lib.WPF.Helpers
{
    /// <summary>
    /// 窗口相关的Win32方法
    /// </summary>
    internal static class WindowNativeMethods
    {
        [DllImport("user32.dll", EntryPoint = "SystemParametersInfo", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SystemParametersInfoSet(uint action, uint uiParam, uint pvParam, uint fWinIni);
    }
}
