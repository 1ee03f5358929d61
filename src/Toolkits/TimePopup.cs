/*
 * Shows a popup that can close itself after OutTime and, with a OneTimeKey, shows only once per
 * key for the whole process. Opening subscribes to the target's size changes and its window's move
 * and focus events, then starts the close timer. Closing undoes those subscriptions, drops the
 * timer and records the key in a dictionary shared by every instance. While the window is inactive
 * the content is hidden, and it is shown again on reactivation.
 */
using GalaSoft.MvvmLight.Threading;
using NortaRix.Lib.WPF.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace NortaRix.Lib.WPF.Toolkits
{
    /// <summary>
    ///弹框自动关闭
    /// </summary>
    public class TimePopup : Popup
    {
        /// <summary>
        /// Only key presence is checked, and entries are never removed, so a recorded key blocks
        /// its popups until the process ends.
        /// </summary>
        private static readonly Dictionary<string, bool> _dictOneTime = new Dictionary<string, bool>();

        #region  依赖属性
        /// <summary>
        /// 关闭时间
        /// </summary>
        public static readonly DependencyProperty OutTimeProperty =
            DependencyProperty.Register("OutTime", typeof(TimeSpan), typeof(TimePopup), new PropertyMetadata(TimeSpan.Zero));

        /// <summary>
        /// 定义一个键值，表示只打开一次
        /// </summary>
        public static readonly DependencyProperty OneTimeKeyProperty =
            DependencyProperty.Register("OneTimeKey", typeof(string), typeof(TimePopup), new PropertyMetadata(null));
        #endregion

        #region CLR 属性

        /// <summary>
        /// 关闭时间
        /// </summary>
        public TimeSpan OutTime
        {
            get { return (TimeSpan)GetValue(OutTimeProperty); }
            set { SetValue(OutTimeProperty, value); }
        }

        /// <summary>
        /// 在应用中只显示一次，通过一致的key来控制
        /// </summary>
        public string OneTimeKey
        {
            get { return GetValue(OneTimeKeyProperty) as string; }
            set { SetValue(OneTimeKeyProperty, value); }
        }

        #endregion

        /// <summary>
        /// Created lazily by StartTimer and set to null on Closed, so each opening gets a new
        /// timer.
        /// </summary>
        private DispatcherTimer _timerClose;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TimePopup()
        {
            this.Opened += TimePopup_Opened;
            this.Closed += TimePopup_Closed;
        }

        private void TimePopup_Closed(object sender, EventArgs e)
        {
            //事件清理
            if (this.PlacementTarget != null)
            {
                FrameworkElement element = this.PlacementTarget as FrameworkElement;
                if (element != null)
                {
                    element.SizeChanged -= Framework_SizeChanged;
                }

                Window win = Window.GetWindow(this.PlacementTarget);

                if (win != null)
                {
                    win.Deactivated -= Win_Deactivated;
                    win.LocationChanged -= Win_LocationChanged;
                }
            }

            if (_timerClose != null)
            {
                _timerClose.Stop();
                _timerClose = null;
            }

            // Null or whitespace-only keys are trimmed to empty and never recorded, so those
            // popups can open again.
            string sHaveKey = (OneTimeKey ?? string.Empty).Trim();
            if (sHaveKey.Length > 0)
            {
                _dictOneTime[sHaveKey] = true;
            }
        }

        private void TimePopup_Opened(object sender, EventArgs e)
        {
            if (UIHelper.IsInDesignMode)
            {
                return;
            }

            string old_key = (OneTimeKey ?? string.Empty).Trim();
            // A key that was recorded on an earlier close makes this popup close again at once,
            // before any events are hooked or any timer starts.
            if (old_key.Length > 0 && _dictOneTime.ContainsKey(old_key))
            {
                this.IsOpen = false;
                return;
            }

            if (this.PlacementTarget != null)
            {
                FrameworkElement element = this.PlacementTarget as FrameworkElement;
                if (element != null)
                {
                    // Removing before adding keeps a single subscription when the popup opens
                    // repeatedly against the same target.
                    element.SizeChanged -= Framework_SizeChanged;
                    element.SizeChanged += Framework_SizeChanged;
                }

                Window win = Window.GetWindow(this.PlacementTarget);

                if (win != null)
                {
                    win.Deactivated -= Win_Deactivated;
                    win.Deactivated += Win_Deactivated;
                    win.LocationChanged -= Win_LocationChanged;
                    win.LocationChanged += Win_LocationChanged;
                }
            }

            StartTimer();
        }

        private void Framework_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //弹出的Popup一直置顶，和窗体移动时不同步，
            //必须设置方法，设置为弹框在和其他的弹出框时间在最前面
            double doffset = HorizontalOffset;
            // Changing the offset by one and back forces the popup to reposition over its target,
            // because assigning the same value alone would not change the property.
            HorizontalOffset = doffset + 1;
            HorizontalOffset = doffset;
        }

        #region  窗体状态
        private void Win_Deactivated(object sender, EventArgs e)
        {
            if (this.IsOpen)
            {
                // Only the content is hidden, and the popup stays open; Win_Activated, hooked
                // below, makes it visible again.
                this.Child.Visibility = Visibility.Hidden;
                if (this.PlacementTarget == null)
                {
                    return;
                }

                Window win = Window.GetWindow(this.PlacementTarget);
                if (win != null)
                {
                    win.Activated += Win_Activated;
                }
            }
        }

        private void Win_Activated(object sender, EventArgs e)
        {
            if (this.PlacementTarget == null)
                return;

            Window win = Window.GetWindow(this.PlacementTarget);
            if (win != null)
            {
                // Unhooks itself, so the content is restored once for each deactivation.
                win.Activated -= Win_Activated;
                this.Child.Visibility = Visibility.Visible;
            }
        }

        private void Win_LocationChanged(object sender, EventArgs e)
        {
            // 弹出的Popup一直置顶，和窗体移动时不同步，
            // 必须设置方法，设置为弹框在和其他的弹出框时间在最前面
            double doffset = HorizontalOffset;
            // The same offset nudge as Framework_SizeChanged, applied when the window moves so the
            // popup follows it.
            HorizontalOffset = doffset + 1;
            HorizontalOffset = doffset;
        }
        #endregion

        private void StartTimer()
        {
            TimeSpan outtime = OutTime;

            // Zero, the default, turns auto-close off.
            if (outtime == TimeSpan.Zero)
            {
                return;
            }

            if (_timerClose == null)
            {
                // Ticks on the UI dispatcher after outtime; the handler stops the timer so it
                // fires once, then closes the popup. With an OutTime of 3 seconds, the popup
                // closes 3 seconds after it opens.
                _timerClose = new DispatcherTimer(outtime, DispatcherPriority.Normal, (ss, ee) =>
                {
                    if (this._timerClose != null)
                    {
                        this._timerClose.Stop();
                    }

                    this.IsOpen = false;

                }, DispatcherHelper.UIDispatcher);
            }

            // A timer that is already running is not restarted, so its countdown keeps its first
            // start time.
            if (!_timerClose.IsEnabled)
            {
                _timerClose.Start();
            }
        }
    }
}
