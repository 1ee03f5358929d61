/*
 * Provides two opt-in attached behaviours. IsAutoScrollToCenterOfView hooks a ListBox's or
 * TreeView's selection event so the newly selected item is scrolled to. IsExtentMouseWheel hooks
 * PreviewMouseWheel on a ScrollViewer, or on the first ScrollViewer found inside another element,
 * turning wheel turns into horizontal line scrolling. Each change callback removes its handler
 * before optionally re-adding it, so toggling the property repeatedly leaves at most one
 * subscription.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using NortaRix.Lib.WPF.Helpers;

namespace NortaRix.Lib.WPF.Toolkits
{
    public static class ScrollViewerAttach
    {
        /// <summary>
        /// Defaults to false; nothing is hooked until the value changes and the callback runs.
        /// </summary>
        public static readonly DependencyProperty IsAutoScrollToCenterOfViewProperty =
            DependencyProperty.RegisterAttached("IsAutoScrollToCenterOfView", typeof(bool), typeof(ScrollViewerAttach),
                new PropertyMetadata(false, OnIsAutoScrollToCenterOfViewPropertyChanged));

        public static bool GetIsAutoScrollToCenterOfView(ItemsControl itemsControl)
        {
            return (bool)itemsControl.GetValue(IsAutoScrollToCenterOfViewProperty);
        }

        public static void SetIsAutoScrollToCenterOfView(ItemsControl itemsControl, bool value)
        {
            itemsControl.SetValue(IsAutoScrollToCenterOfViewProperty, value);
        }

        private static void OnIsAutoScrollToCenterOfViewPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool b = (bool)e.NewValue;
            // Only ListBox and TreeView are wired; any other ItemsControl stores the value with no
            // effect.
            if (d is ListBox listBox)
            {
                listBox.SelectionChanged -= ListBox_SelectionChanged;
                if (!b)
                    return;
                listBox.SelectionChanged += ListBox_SelectionChanged;
            }
            else
                if (d is TreeView treeView)
            {
                treeView.SelectedItemChanged -= TreeView_SelectedItemChanged;
                if (!b)
                    return;
                treeView.SelectedItemChanged += TreeView_SelectedItemChanged;
            }
        }

        /// <summary>
        /// NewValue is passed straight on, including null when the selection is cleared.
        /// </summary>
        private static void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            (sender as TreeView).ScrollToCenterOfView(e.NewValue);
        }

        private static void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            if (listBox.SelectedItem == null)
                return;
            // Deferred to Background priority so it runs after pending layout work; the selection
            // is re-checked because it can be cleared before the callback runs.
            listBox.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (listBox.SelectedItem == null)
                    return;
                listBox.ScrollIntoView(listBox.SelectedItem);
            }), DispatcherPriority.Background);
        }



        /// <summary>
        /// Typed on FrameworkElement so it can be set on a ScrollViewer itself or on a control
        /// containing one.
        /// </summary>
        public static readonly DependencyProperty IsExtentMouseWheelProperty =
            DependencyProperty.RegisterAttached("IsExtentMouseWheel", typeof(bool), typeof(ScrollViewerAttach), new PropertyMetadata(false, OnIsExtentMouseWheelPropertyChanged));

        public static bool GetIsExtentMouseWheel(FrameworkElement scrollViewer)
        {
            return (bool)scrollViewer.GetValue(IsExtentMouseWheelProperty);
        }

        public static void SetIsExtentMouseWheel(FrameworkElement scrollViewer, bool value)
        {
            scrollViewer.SetValue(IsExtentMouseWheelProperty, value);
        }

        private static void OnIsExtentMouseWheelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool b = (bool)e.NewValue;
            if (d is ScrollViewer scrollViewer)
            {
                RegisterMouseWheelEvent(scrollViewer, b);
            }
            else
            {
                FrameworkElement element = d as FrameworkElement;
                // The inner ScrollViewer is searched immediately if the element is loaded,
                // otherwise on Loaded; if none is found the setting does nothing.
                if (element.IsLoaded)
                {
                    ScrollViewer innerScrollViewer = d.FindFirstVisualChild<ScrollViewer>();
                    if (innerScrollViewer == null)
                        return;
                    RegisterMouseWheelEvent(innerScrollViewer, b);
                }
                else
                {
                    // Remove-then-add keeps one Loaded handler even if the property is set several
                    // times before loading.
                    element.Loaded -= Framework_Loaded;
                    element.Loaded += Framework_Loaded;
                }
            }
        }

        private static void Framework_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            // An invisible element keeps its handler, so the search is retried on a later Loaded.
            if (!element.IsVisible)
                return;
            element.Loaded -= Framework_Loaded;
            ScrollViewer innerScrollViewer = element.FindFirstVisualChild<ScrollViewer>();
            if (innerScrollViewer == null)
                return;
            // Reads the current value, so the last setting made before loading wins.
            RegisterMouseWheelEvent(innerScrollViewer, GetIsExtentMouseWheel(element));
        }

        private static void RegisterMouseWheelEvent(ScrollViewer scrollViewer, bool b)
        {
            scrollViewer.PreviewMouseWheel -= ScrollViewer_PreviewMouseWheel;
            if (!b)
                return;
            scrollViewer.PreviewMouseWheel += ScrollViewer_PreviewMouseWheel;
        }

        private static void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!(sender is ScrollViewer scrollViewer))
                return;
            // Acts only when the horizontal bar is Auto or Visible and the vertical bar is Auto or
            // Hidden; a viewer whose vertical bar is Visible or Disabled keeps normal wheel
            // behaviour.
            if (scrollViewer.HorizontalScrollBarVisibility != ScrollBarVisibility.Auto &&
                scrollViewer.HorizontalScrollBarVisibility != ScrollBarVisibility.Visible)
                return;
            if (scrollViewer.VerticalScrollBarVisibility != ScrollBarVisibility.Auto &&
                scrollViewer.VerticalScrollBarVisibility != ScrollBarVisibility.Hidden)
                return;

            // Only the sign matters: wheel-up moves one line left, wheel-down one line right; a
            // zero delta moves nothing but still resets the vertical offset.
            int delta = e.Delta;
            if (delta > 0)
            {
                scrollViewer.LineLeft();
            }

            if (delta < 0)
            {
                scrollViewer.LineRight();
            }

            // Pins the vertical offset to the top on every wheel event handled here, and keeps the
            // viewer from scrolling vertically as well.
            scrollViewer.ScrollToTop();
            // Handled also keeps the bubbling MouseWheel from reaching enclosing scroll
            // containers.
            e.Handled = true;
        }
    }
}
