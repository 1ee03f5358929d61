/*
 * Throttles clicks on a ButtonBase and selection changes on a ListBox or TabControl, with a
 * minimum interval given as an attached property. A positive value subscribes one handler for the
 * control's type. Each triggering event turns hit testing off and starts a per-control
 * DispatcherTimer, kept in a private attached property. The timer's tick stops the timer and turns
 * hit testing back on. Zero or a negative value unsubscribes the handler and disposes the timer.
 * The timer refers to its control only through a WeakReference in its Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace NortaRix.Lib.WPF.Toolkits
{
    public static class ButtonClickLimitAttach
    {
        /// <summary>
        /// The default of 0 means no throttling. Every change is routed to the Register method that
        /// matches the control's type.
        /// </summary>
        public static readonly DependencyProperty MinMillisecondsProperty = DependencyProperty.RegisterAttached("MinMilliseconds", typeof(int), typeof(ButtonClickLimitAttach),
            new PropertyMetadata(0, OnMinMillisecondsPropertyChanged));

        /// <summary>
        /// Private per-control timer. It is created on the first triggering event and reused for
        /// later ones.
        /// </summary>
        private static readonly DependencyProperty DispatcherTimerProperty = DependencyProperty.RegisterAttached("DispatcherTimer", typeof(DispatcherTimer), typeof(ButtonClickLimitAttach),
            new PropertyMetadata(null));

        public static int GetMinMilliseconds(UIElement button)
        {
            return (int)button.GetValue(MinMillisecondsProperty);
        }

        public static void SetMinMilliseconds(UIElement button, int value)
        {
            button.SetValue(MinMillisecondsProperty, value);
        }

        private static void OnMinMillisecondsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var value = (int)e.NewValue;
            // Each Register method returns false only when the cast gave null, so the first
            // matching type handles the value. A control of none of these types is left untouched.
            if (RegisterButton(d as ButtonBase, value)) return;
            if (RegisterListBox(d as ListBox, value)) return;
            RegisterTabControl(d as TabControl, value);
        }

        #region TabControl
        private static bool RegisterTabControl(TabControl tabControl, int minMilliseconds)
        {
            if (tabControl == null) return false;
            if (minMilliseconds <= 0)
            {
                tabControl.SelectionChanged -= TabControl_SelectionChanged;
                DisposeTimer(tabControl, tabControl.GetValue(DispatcherTimerProperty) as DispatcherTimer);
                return true;
            }

            // Removing before adding keeps exactly one subscription when the value changes from
            // one positive number to another.
            tabControl.SelectionChanged -= TabControl_SelectionChanged;
            tabControl.SelectionChanged += TabControl_SelectionChanged;
            return true;
        }

        private static void TabControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            HandleTabControl(sender, e);
        }
        private static void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes bubbled up from selectors inside the tabs don't lock the control.
            if (e.OriginalSource != sender) return;
            HandleTabControl(sender, e);
        }

        private static void HandleTabControl(object sender, RoutedEventArgs args)
        {
            if (!(sender is TabControl tabControl)) return;

            tabControl.IsHitTestVisible = false;
            // The lock always lasts at least 300 ms: a setting of 100 gives 300, and 500 gives
            // 500.
            var minMilliseconds = Math.Max(300, GetMinMilliseconds(tabControl));

            if (!(tabControl.GetValue(DispatcherTimerProperty) is DispatcherTimer timer))
            {
                timer = CreateTimer(tabControl, minMilliseconds);
            }
            else
            {
                // An event that arrives while the control is locked, for example from the keyboard
                // or from code, stops and restarts the timer. The lock then runs from the latest
                // event.
                StopTimer(timer);
                timer.Interval = TimeSpan.FromMilliseconds(minMilliseconds);
            }
            timer.Start();
        }
        #endregion

        #region ListBox
        private static bool RegisterListBox(ListBox listBox, int minMilliseconds)
        {
            if (listBox == null) return false;
            if (minMilliseconds <= 0)
            {
                listBox.SelectionChanged -= ListBox_SelectionChanged;
                listBox.PreviewKeyDown -= ListBox_PreviewKeyDown;
                DisposeTimer(listBox, listBox.GetValue(DispatcherTimerProperty) as DispatcherTimer);
                return true;
            }

            listBox.SelectionChanged -= ListBox_SelectionChanged;
            listBox.SelectionChanged += ListBox_SelectionChanged;
            listBox.PreviewKeyDown -= ListBox_PreviewKeyDown;
            listBox.PreviewKeyDown += ListBox_PreviewKeyDown;
            return true;
        }

        private static void ListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marks every key press as handled before the ListBox processes it. Keyboard
            // navigation therefore can't change the selection while throttling is switched on,
            // whether or not a lock is active.
            e.Handled = true;
        }
        private static void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // As with the TabControl, only the ListBox's own selection changes start the lock.
            if (e.OriginalSource != sender) return;
            HandleListBox(sender, e);
        }

        private static void HandleListBox(object sender, RoutedEventArgs args)
        {
            if (!(sender is ListBox listBox)) return;

            listBox.IsHitTestVisible = false;
            var minMilliseconds = Math.Max(300, GetMinMilliseconds(listBox));

            if (!(listBox.GetValue(DispatcherTimerProperty) is DispatcherTimer timer))
            {
                timer = CreateTimer(listBox, minMilliseconds);
            }
            else
            {
                StopTimer(timer);
                timer.Interval = TimeSpan.FromMilliseconds(minMilliseconds);
            }
            timer.Start();
        }
        #endregion

        #region ButtonBase
        private static bool RegisterButton(ButtonBase button, int minMilliseconds)
        {
            if (button == null) return false;
            if (minMilliseconds <= 0)
            {
                button.Click -= Button_Click;
                DisposeTimer(button, button.GetValue(DispatcherTimerProperty) as DispatcherTimer);
                return true;
            }

            button.Click -= Button_Click;
            button.Click += Button_Click;
            return true;
        }

        private static void Button_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is ButtonBase button)) return;

            // Turning hit testing off blocks further mouse and touch clicks until the tick.
            // Keyboard activation of a focused button is not blocked by this.
            button.IsHitTestVisible = false;
            var minMilliseconds = Math.Max(300, GetMinMilliseconds(button));

            if (!(button.GetValue(DispatcherTimerProperty) is DispatcherTimer timer))
            {
                timer = CreateTimer(button, minMilliseconds);
            }
            else
            {
                StopTimer(timer);
                timer.Interval = TimeSpan.FromMilliseconds(minMilliseconds);
            }
            timer.Start();
        }
        #endregion

        /// <summary>
        /// 创建 DispatcherTimer 计时器
        /// </summary>
        /// <param name="millSecs">触发间隔时间</param>
        private static DispatcherTimer CreateTimer(UIElement element, double millSecs)
        {
            // Render priority makes the tick run ahead of queued input work once the interval has
            // elapsed.
            var timer = new DispatcherTimer(DispatcherPriority.Render)
            {
                Tag = new WeakReference(element),
            };
            // Storing the timer on the element lets later events and DisposeTimer find the same
            // instance. The element itself is reachable from the timer only weakly, through Tag.
            element.SetValue(DispatcherTimerProperty, timer);
            timer.Interval = TimeSpan.FromMilliseconds(millSecs);
            timer.Tick += _timer_Tick;
            return timer;
        }

        private static void DisposeTimer(UIElement element, DispatcherTimer timer)
        {
            // Null when no event has created a timer yet. Exceptions thrown during teardown are
            // swallowed.
            if (timer == null) return;
            try
            {
                timer.Tick -= _timer_Tick;
                timer.Stop();
                timer.Tag = null;
                // Clearing the property makes the next positive setting create a new timer.
                element?.SetValue(DispatcherTimerProperty, null);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Unlike DisposeTimer, this leaves the timer attached to its element so it can be reused.
        /// </summary>
        private static void StopTimer(DispatcherTimer timer)
        {
            if (timer == null) return;
            try
            {
                timer.Stop();
            }
            catch (Exception) { }
        }

        private static void _timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!(sender is DispatcherTimer timer))
                    return;
                var weakReference = timer.Tag as WeakReference;
                // Stopping first makes each timer fire once per event, even if its element has
                // been collected.
                StopTimer(timer);

                // If the element has been collected there is nothing to re-enable. Otherwise hit
                // testing comes back on, which ends the lock.
                if (weakReference == null || !weakReference.IsAlive || weakReference.Target == null) return;

                (weakReference.Target as UIElement).IsHitTestVisible = true;
            }
            catch (Exception) { }
        }
    }
}
