namespace NortaRix.Lib.WPF.Helpers {
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Threading;
    using NortaRix.Lib.WPF.Interfaces;
    using NortaRix.Lib.WPF.Models;
    using NortaRix.Lib.WPF.Toolkits;
    using NortaRix.Lib.WPF.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Management;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using WindowsForms = System.Windows.Forms;

    /// <summary>
    /// UI帮助类
    /// </summary>
    public static class UIHelper {

        #region Static Members

        /// <summary>
        /// 8 水平分辨率
        /// </summary>
        private const int HORZRES = 8;
        /// <summary>
        /// 10 垂直分辨率
        /// </summary>
        private const int VERTRES = 10;

        /// <summary>
        /// 88 每英寸像素数（X轴）：96 (小字体)或120 (大字体)
        /// </summary>
        private const int LOGPIXELSX = 88;

        /// <summary>
        /// 90 每英寸像素数（Y轴）：96 (小字体)或120 (大字体)
        /// </summary>
        private const int LOGPIXELSY = 90;

        private const int DESKTOPVERTRES = 117;
        private const int DESKTOPHORZRES = 118;

        private static object m_Lock;
        private static double m_DpiX;
        private static double m_DpiY;

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr ptr);
        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
        [DllImport("user32.dll")]
        private static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static UIHelper() {
            m_Lock = new object();
            m_DpiX = 0;
            m_DpiY = 0;

            Licensing.LicenseProvider prd = new Licensing.LicenseProvider();//授权判定
            // Obtaining a license here makes the first use of any member fail with a
            // LicenseException when licensing is refused.
            using (License license = prd.GetLicense(LicenseManager.CurrentContext, typeof(UIHelper), null, true)) { }
            
            // Subscribed once for the life of the process, so the handler keeps the class
            // reachable until exit.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
        }
        #endregion

        #region Event

        private static bool m_IsHasWriteComException = false;

        public static DpiChnagedEvent DpiChnaged = null;
        public delegate void DpiChnagedEvent(Double dpiX, Double dpiY);

        /// <summary>
        /// The handler is copied once so a later unsubscribe cannot null it between the check and
        /// the call.
        /// </summary>
        private static void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e) {
            DpiChnagedEvent handle = DpiChnaged;
            if (handle != null) {
                BeginInvokeOnUI(async () => {
                    // Waits a second on the UI thread so the display change has settled before the
                    // scaling is read again.
                    await Task.Delay(1000);
                    double preX = m_DpiX;
                    double preY = m_DpiY;
                    // The cached values are cleared under the lock before the re-read; the
                    // previous values are kept aside to detect a real change.
                    lock (m_Lock) {
                        m_DpiX = 0;
                        m_DpiY = 0;
                    }
                    // Re-reads the first screen only, whatever screen the change happened on.
                    var dpis = GetDpis();
                    // Subscribers are told only when either axis differs, so a resolution change
                    // with the same scaling raises nothing.
                    if (dpis.X != preX || dpis.Y != preY) {
                        handle(dpis.X, dpis.Y);
                    }
                });
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// 判断参考https://github.com/dotnet/wpf/blob/master/src/Microsoft.DotNet.Wpf/src/Graphics/System/Windows/Media/RenderCapability.cs
        /// Returns the rendering tier for the graphics device on this component
        /// </summary>
        /// <value>
        /// 0 - All graphics rendering uses software (no 3D acceleration)
        /// 1 - Some graphics rendering uses 3D acceleration
        /// 2 - Most graphics rendering uses 3D acceleration(hardware acceleration calculations performed on GPU)
        /// </value>
        /// <returns></returns>
        public static int Tier => RenderCapability.Tier >> 16;

        /// <summary>
        /// 获取进程名称（EXE名称）
        /// </summary>
        public static String AppName { get; private set; }

        public static String AppSingletonMutexName { get; private set; }

        /// <summary>
        /// 是否是设计时模式
        /// </summary>
        public static Boolean IsInDesignMode => ViewModelBase.IsInDesignModeStatic;

        /// <summary>
        /// 最后激活的窗口
        /// </summary>
        public static Window LastActivatedWindow {
            get {
                // The shared window list is locked while read, so any code changing it must take
                // the same lock.
                lock (VMWinBase._winList) {
                    // Takes the last live entry in the list; an entry whose view model has no
                    // owner window yields null and falls back to the main window.
                    Window wnd = VMWinBase._winList.Where(w => w.Target != null).Select(s => (s.Target as VMWinBase)?.GetOwnerWindow()).LastOrDefault();
                    if (wnd == null) {
                        wnd = Application.Current?.MainWindow;
                    }
                    return wnd;
                }
            }
        }

        /// <summary>
        /// 获取Window工作区域的宽度（去除任务栏遗留偏移）
        /// </summary>
        public static Double ScreenWidth => SystemParameters.WorkArea.Width;

        /// <summary>
        /// 获取Window工作区域的高度（去除任务栏遗留偏移）
        /// </summary>
        public static Double ScreenHeight => SystemParameters.WorkArea.Height;
        #endregion

        /// <summary>
        /// 获取屏幕的分辨率（物理分辨率）
        /// </summary>
        /// <returns>屏幕的物理分辨率</returns>
        /// <remarks>
        /// 获得物理屏幕实际分辨率的几种方法
        /// </remarks>
        public static System.Drawing.Size GetScreenPixelSize() {
            IntPtr hDc = IntPtr.Zero;
            try {
                // A null window handle gives the device context of the whole screen; it must be
                // released in the finally block.
                hDc = GetDC(IntPtr.Zero);
                // These indexes give the physical desktop size, which stays unscaled even when the
                // process is not DPI aware.
                int theWidth = GetDeviceCaps(hDc, DESKTOPHORZRES);
                int theHeight = GetDeviceCaps(hDc, DESKTOPVERTRES);
                return new System.Drawing.Size(theWidth, theHeight);
            } catch (Exception) {
                // Falls back to the primary screen bounds, which may be the scaled size rather
                // than the physical one.
                return WindowsForms.Screen.PrimaryScreen.Bounds.Size;
            } finally {
                if (hDc != IntPtr.Zero) {
                    ReleaseDC(IntPtr.Zero, hDc);
                }
            }
        }

        /// <summary>
        /// 获取当前屏幕的DPI值
        /// 
        /// 获取屏幕缩放比例
        /// 
        /// http://en.wikipedia.org/wiki/Dots_per_inch
        /// 
        /// https://github.com/dotnet/corefx/issues/2127
        /// https://github.com/dotnet/corefx/issues/11885
        ///  如果要做桌面应用程序开发，官方表示目前状态下的 Application Model 并不完整，
        ///  .NET Core 可能是缺少了很多需要 native 调用的部分，并且目前已知的情况是.NET Core 缺少 managed wrapper 的窗口消息循环。
        /// </summary>
        /// <param name="screenIndex"></param>
        /// <returns></returns>
        public static Point GetDpis(int screenIndex = 0) {
            // An index past the number of attached screens throws here, before the fallback in the
            // overload can catch it.
            return GetDpis(WindowsForms.Screen.AllScreens[screenIndex]);
        }

        //获取屏幕显示分辨率（缩放比例）
        public static Point GetDpis(WindowsForms.Screen screen) {
            try {
                // The WMI branch runs on every major version other than 10; the second clause can
                // never add a case because major 6 already differs from 10.
                if (Environment.OSVersion.Version.Major != 10 || (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1)) {
                    uint curDpiX = 96;

                    uint curDpiY = 96;
                    using (ManagementClass mc = new ManagementClass("Win32_DesktopMonitor")) {
                        using (ManagementObjectCollection moc = mc.GetInstances()) {
                            foreach (ManagementObject each in moc) {
                                // With several monitors the loop keeps overwriting, so the last
                                // reported monitor wins; if none are reported the 96 defaults
                                // stand.
                                curDpiX = uint.Parse(each.Properties["PixelsPerXLogicalInch"].Value.ToString());
                                curDpiY = uint.Parse(each.Properties["PixelsPerYLogicalInch"].Value.ToString());
                            }
                        }
                    }
                    lock (m_Lock) {
                        m_DpiX = curDpiX;
                        m_DpiY = curDpiY;
                        return new Point(m_DpiX, m_DpiY);
                    }
                } else {
                    // On version 10 the effective per-monitor scaling of the given screen is used
                    // instead of WMI.
                    ExtendMethods.GetDpi(screen, ExtendMethods.DpiType.Effective, out uint effectiveX, out uint effectiveY);
                    lock (m_Lock) {
                        m_DpiX = effectiveX;
                        m_DpiY = effectiveY;
                        return new Point(m_DpiX, m_DpiY);
                    }
                }
            } catch (Exception) {
                // Any failure in either branch falls back to 96 on both axes and caches that
                // value.
                lock (m_Lock) {
                    m_DpiX = 96;
                    m_DpiY = 96;
                    return new Point(m_DpiX, m_DpiY);
                }
            }
        }

        #region Method

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="desiredFrameRate"></param>
        /// <param name="logger"></param>
        public static void Initialize(String appName, int desiredFrameRate = 30, ILogger logger = null) {
            // Only the first call takes effect; later calls with another name, frame rate or
            // logger are ignored.
            if (IsInitialized) {
                return;
            }
            IsInitialized = true;

            try {
                WindowNativeMethods.SystemParametersInfoSet(28, 0, 0, 0);
            } catch (Exception) {
            }
            LibHelper.Logger = logger;
            AppName = appName;

            DispatcherHelper.Initialize();
            // Overriding the default frame rate must happen before any Timeline metadata is used,
            // so this should run early at startup.
            Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline), new FrameworkPropertyMetadata { DefaultValue = desiredFrameRate });

            // Global handlers are hooked only outside debug mode and only when a logger is given;
            // remove-before-add keeps them from being added twice.
            if (!LibHelper.IsDebugMode && logger != null) {
                AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                Application.Current.DispatcherUnhandledException -= Current_DispatcherUnhandledException;
                Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
                TaskScheduler.UnobservedTaskException -= TaskScheduler_UnobservedTaskException;
                TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            }
        }

        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e) {
            if (e.Exception != null) {
                LibHelper.LogFatal(e.Exception, "TaskScheduler_UnobservedTaskException");
            }
            // Marks the exception as observed so it is not escalated after logging.
            e.SetObserved();
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
            if (e.ExceptionObject is Exception) {
                // A licensing failure is shown to the user and ends the application instead of
                // being logged.
                if (e.ExceptionObject is LicenseException) {
                    MessageBox.Show(e.ExceptionObject.ToString());
                    Application.Current?.Shutdown();
                    return;
                } else if (e.ExceptionObject is COMException) {
                    // COM exceptions are logged only once per process; the flag is guarded by the
                    // same lock as the cached DPI.
                    lock (m_Lock) {
                        if (!m_IsHasWriteComException) {
                            m_IsHasWriteComException = true;
                            LibHelper.LogFatal(e.ExceptionObject as Exception, "CurrentDomain_UnhandledException");
                        }
                    }
                    return;
                }
                LibHelper.LogFatal(e.ExceptionObject as Exception, "CurrentDomain_UnhandledException");
            }
        }

        private static void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) {
            if (e.Exception is LicenseException) {
                MessageBox.Show(e.Exception.ToString());
                Application.Current?.Shutdown();
                return;
            }

            // Marking the exception handled keeps the application running after a dispatcher
            // error.
            e.Handled = true;
            if (e.Exception != null) {
                LibHelper.LogFatal(e.Exception, "Current_DispatcherUnhandledException");
            }
        }

        /// <summary>
        /// 关闭程序
        /// </summary>
        public static void Shutdown() {
            try {
                // Flag is set before the mutex is released and shutdown is queued.
                VMWinBase.IsShutdown = true;
                try {
                    TaskScheduler.UnobservedTaskException -= TaskScheduler_UnobservedTaskException;
                } catch (Exception) {
                }
                // Releasing the mutex must happen on the thread that created it; a failure there
                // is swallowed.
                ReleaseMutex();
                // Shutdown is queued on the UI thread rather than run directly, so the caller
                // returns first.
                BeginInvokeOnUI(Application.Current.Shutdown);
            } catch (Exception ex) {
                LibHelper.LogFatal(ex, "");
            }
        }
        #region Singleton Mutex

        /// <summary>
        /// 构建程序单进程的互斥体
        /// </summary>
        /// <param name="mutexName"></param>
        public static void BuildAppSingletonMutex(String mutexName, out Boolean isCreateNew) {
            AppSingletonMutexName = mutexName;
            // Requests initial ownership; isCreateNew is false when another process already holds
            // a mutex of this name.
            _singletonMutex = new Mutex(true, mutexName, out isCreateNew);
            if (!isCreateNew) {
                // The handle is dropped when not owned so ReleaseMutex later does nothing for a
                // second instance.
                _singletonMutex.Close();
                _singletonMutex = null;
            }
        }

        private static Mutex _singletonMutex;
        private static void ReleaseMutex() {
            try {
                if (_singletonMutex != null) {
                    _singletonMutex.ReleaseMutex();
                    _singletonMutex.Close();
                    _singletonMutex = null;
                }
            } catch (Exception) { }
        }

        #endregion

        #region Thread Helper

        /// <summary>
        /// 异步到UI线程调用
        /// </summary>
        /// <param name="action"></param>
        public static DispatcherOperation BeginInvokeOnUI(Action action, DispatcherPriority priority = DispatcherPriority.Normal, params object[] args) {
            if (action == null) {
                return null;
            }
            // BeginInvoke queues the action and returns at once; exceptions surface on the UI
            // thread, not to the caller.
            return DispatcherHelper.UIDispatcher.BeginInvoke(action, priority, args);
        }

        /// <summary>
        /// 异步到UI线程调用
        /// </summary>
        /// <param name="action"></param>
        public static DispatcherOperation BeginInvokeOnUI(Action action, BusyToken busyToken, DispatcherPriority priority = DispatcherPriority.Normal, params object[] args) {
            if (action == null) {
                return null;
            }
            if (busyToken == null) {
                return DispatcherHelper.UIDispatcher.BeginInvoke(action, priority, args);
            }

            // Enter is called on the calling thread before queueing, so the busy state is visible
            // right away; Exit always runs on the UI thread.
            busyToken.Enter();
            return DispatcherHelper.UIDispatcher.BeginInvoke(new Action(() => {
                try {
                    action();
                } catch (Exception ex) {
                    // Rethrowing this way resets the stack trace of the exception.
                    throw ex;
                } finally {
                    busyToken.Exit();//使用try finally防止异常时未解除忙
                }
            }), priority, args);
        }

        /// <summary>
        /// 等待到UI线程时调用
        /// </summary>
        /// <param name="action"></param>
        public static void InvokeOnUI(Action action, DispatcherPriority priority = DispatcherPriority.Normal, params object[] args) {
            if (action == null) {
                return;
            }
            // Blocks the caller until the action completes on the UI thread.
            DispatcherHelper.UIDispatcher.Invoke(action, priority, args);
        }
        #endregion
        #region NotifyBox

        /// <summary>
        /// 显示提示信息，基于指定的displaySecs后自动关闭
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="icon"></param>
        /// <param name="displaySecs">自动关闭时间</param>
        /// <param name="contentTemplate">自定义消息控件的模板，可为NULL</param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public static void ShowToast(String msg, String icon = "", Double displaySecs = 3, DataTemplate contentTemplate = null, Double width = 502, Double height = 56) {
            if (String.IsNullOrEmpty(msg)) {
                return;
            }
            if (String.IsNullOrEmpty(icon)) {
                // A missing icon uses the packaged default image.
                icon = LibHelper.MakePackUri("Themes/Images/NotifyBox/icon.png", null).ToString();
            }
            BeginInvokeOnUI(() => {
                // A null template uses the shared default configuration; otherwise a new
                // configuration carries only the template.
                NotificationConfiguration configuration = contentTemplate == null ? NotificationConfiguration.DefaultConfiguration : new NotificationConfiguration(null, null, contentTemplate);
                UINotifyBoxInfo info = new UINotifyBoxInfo {
                    Title = AppName,
                    Message = msg,
                    DisplaySecs = displaySecs,
                    ImageSource = icon,
                };
                NotifyBox.Show(info, configuration, width, height);
            });
        }

        /// <summary>
        /// 激活所有窗口
        /// </summary>
        public static void ActiveAllWindow() {
            Window w = null;
            lock (VMWinBase._winList) {
                WeakReference wr = null;
                VMWinBase vm = null;
                var list = new List<Window>();
                int count = VMWinBase._winList.Count;
                for (int i = 0; i < count; i++) {
                    wr = VMWinBase._winList[i];
                    if (wr.IsAlive) {
                        vm = wr.Target as VMWinBase;
                        w = vm?.GetOwnerWindow();
                        // Disposed view models and those without an owner window are skipped;
                        // hidden windows are left as they are.
                        if (vm != null && vm.IsDisposed) {
                            continue;
                        }
                        if (w == null) {
                            continue;
                        }
                        if (w.Visibility == Visibility.Visible) {
                            list.Add(w);
                        }
                    }
                }
                bool oriTopMost = false;
                count = list.Count;
                for (int i = 0; i < count; i++) {
                    w = list[i];
                    if (!w.IsActive) {
                        oriTopMost = w.Topmost;
                        // Briefly setting Topmost lifts each inactive window above others, then
                        // the original value is restored.
                        w.Topmost = true;
                        // Only the last window in list order is activated, so it ends up with
                        // focus.
                        if (i == count - 1) {
                            w.Activate();
                        }
                        w.Topmost = oriTopMost;
                    }
                }
            }
        }
        #endregion
        #endregion

        public static bool IsInitialized { get; private set; }
    }
}
