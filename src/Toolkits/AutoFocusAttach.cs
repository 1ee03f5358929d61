/*
 * Attached property that gives keyboard focus to a focusable UIElement when it is set to true. The
 * focus call is queued on the dispatcher rather than made at once.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace NortaRix.Lib.WPF.Toolkits
{
    public class AutoFocusAttach : DependencyObject
    {
        public static readonly DependencyProperty IsAutoFocusProperty = DependencyProperty.RegisterAttached("IsAutoFocus", typeof(bool), typeof(AutoFocusAttach),
            new UIPropertyMetadata(new PropertyChangedCallback(OnIsAutoFocusChanged)));

        public static bool GetIsAutoFocus(UIElement obj)
        {
            return (bool)obj.GetValue(IsAutoFocusProperty);
        }

        public static void SetIsAutoFocus(UIElement obj, bool isFocus)
        {
            obj.SetValue(IsAutoFocusProperty, isFocus);
        }

        private static void OnIsAutoFocusChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            // Elements that aren't UIElements, or whose Focusable is false, are ignored. Setting
            // the value to false never takes focus away.
            if (!(s is UIElement element) || !element.Focusable) return;
            var isFocus = (bool)e.NewValue;
            if (!isFocus) return;
            // Queued at Background priority, so focus is requested only after pending layout,
            // render and Loaded work. This matters when the property is set in XAML before the
            // element is in the visual tree.
            s.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (isFocus) Keyboard.Focus(element);
            }), DispatcherPriority.Background);
        }
    }
}
