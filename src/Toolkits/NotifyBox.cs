/*
 * Opens a topmost borderless window that shows info through the configured template. It is placed
 * at the configured coordinates or flush with the bottom-right of the work area, and a one-shot
 * DispatcherTimer closes it after info.DisplaySecs seconds. The caller gets no handle to the
 * window or the timer.
 */
using NortaRix.Lib.WPF.Models;
using System;
using System.Windows;
using System.Windows.Threading;

namespace NortaRix.Lib.WPF.Toolkits
{
    /// <summary>
    /// 右下角的提示窗口，显示DisplaySecs秒后自动关闭
    /// </summary>
    public static class NotifyBox
    {
        /// <summary>
        /// 在UI线程调用：打开置顶、无边框、不在任务栏显示的提示窗口
        /// </summary>
        public static void Show(UINotifyBoxInfo info, NotificationConfiguration configuration, double width, double height)
        {
            // WorkArea leaves out the taskbar; for example, a 1920x1040 work area and a 300x100
            // box give Left 1620 and Top 940.
            Rect workArea = SystemParameters.WorkArea;
            var window = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
                Width = width,
                Height = height,
                Left = configuration.Left ?? workArea.Right - width,
                Top = configuration.Top ?? workArea.Bottom - height,
                Content = info,
                ContentTemplate = configuration.Template,
            };
            // The DispatcherTimer belongs to the calling thread's dispatcher, so Tick runs on that
            // same UI thread as the window.
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(info.DisplaySecs) };
            timer.Tick += (s, e) =>
            {
                // Stopping the timer in the first tick makes it fire once, so the window is closed
                // once.
                timer.Stop();
                window.Close();
            };
            // Show comes before Start, so the delay is counted from when the window appears.
            window.Show();
            timer.Start();
        }
    }
}
