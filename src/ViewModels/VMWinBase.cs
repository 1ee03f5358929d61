/*
 * Keeps a process-wide list of weak references to every window view model, so live instances can
 * be listed without being kept alive. The constructor adds an entry, and Dispose removes its own
 * entry and any dead ones under the same lock before running the base Cleanup. GetOwnerWindow
 * finds the open window bound to this instance through its DataContext.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace NortaRix.Lib.WPF.ViewModels
{
    /// <summary>
    /// 窗口ViewModel基类，每个实例登记在_winList中，释放时移除
    /// </summary>
    public class VMWinBase : ViewModelBase, IDisposable
    {
        /// <summary>
        /// 所有存活的窗口ViewModel，使用时须锁定
        /// </summary>
        internal static readonly List<WeakReference> _winList = new List<WeakReference>();

        /// <summary>
        /// 程序是否正在关闭
        /// </summary>
        public static bool IsShutdown { get; set; }

        /// <summary>
        /// 是否已释放
        /// </summary>
        public bool IsDisposed { get; private set; }

        public VMWinBase()
        {
            lock (_winList)
            {
                // A weak reference does not keep the view model from being collected; instances
                // that are never disposed leave dead entries until some Dispose removes them.
                _winList.Add(new WeakReference(this));
            }
        }

        /// <summary>
        /// 获取以此ViewModel为DataContext的已打开窗口，没有则为null
        /// </summary>
        public Window GetOwnerWindow()
        {
            // Null when there is no WPF Application or no open window has this instance as its
            // DataContext; == on object compares references.
            return Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == this);
        }

        public void Dispose()
        {
            // A second Dispose returns here, so the list is pruned and Cleanup runs only once.
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            lock (_winList)
            {
                // Removes this instance and every collected entry; for example, of three entries
                // with one dead and one pointing here, one entry remains.
                _winList.RemoveAll(w => !w.IsAlive || w.Target == this);
            }
            Cleanup();
        }
    }
}
