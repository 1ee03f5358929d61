/*
 * Holds stateless extension helpers. GetDpi asks Win32 for the DPI of a Windows Forms screen's
 * monitor. FindFirstVisualChild searches a WPF visual tree depth-first. ScrollToCenterOfView joins
 * that search with a recursive lookup of item containers through nested TreeViewItems, then
 * scrolls the control's first ScrollViewer so the item's centre meets the viewport centre.
 * Contains adds a substring test that takes a StringComparison.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NortaRix.Lib.WPF.Helpers
{
    /// <summary>
    /// 扩展方法
    /// </summary>
    public static class ExtendMethods
    {
        /// <summary>
        /// DPI类型，对应MONITOR_DPI_TYPE
        /// </summary>
        public enum DpiType
        {
            Effective = 0,
            Angular = 1,
            Raw = 2,
        }

        /// <summary>
        /// Win32 flag for MonitorFromPoint: a point outside every monitor resolves to the nearest
        /// one instead of a null handle.
        /// </summary>
        private const uint MONITOR_DEFAULTTONEAREST = 2;

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromPoint(System.Drawing.Point pt, uint dwFlags);

        /// <summary>
        /// Returns an HRESULT, which GetDpi turns into an exception on failure; the enum is passed
        /// as its int value.
        /// </summary>
        [DllImport("shcore.dll")]
        private static extern int GetDpiForMonitor(IntPtr hmonitor, DpiType dpiType, out uint dpiX, out uint dpiY);

        /// <summary>
        /// 获取屏幕所在显示器的DPI，失败时抛出异常
        /// </summary>
        public static void GetDpi(this System.Windows.Forms.Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
        {
            // The point lies one pixel inside the screen's top-left corner, e.g. bounds starting
            // at (1920, 0) give (1921, 1), so the monitor picked is this screen's.
            var point = new System.Drawing.Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
            IntPtr monitor = MonitorFromPoint(point, MONITOR_DEFAULTTONEAREST);
            // A failure HRESULT throws; success returns with dpiX and dpiY filled by the call.
            Marshal.ThrowExceptionForHR(GetDpiForMonitor(monitor, dpiType, out dpiX, out dpiY));
        }

        /// <summary>
        /// 查找可视树中第一个指定类型的子元素，没有则为null
        /// </summary>
        public static T FindFirstVisualChild<T>(this DependencyObject obj) where T : DependencyObject
        {
            // Pre-order, depth-first search: each child is tested, then its whole subtree, before
            // the next sibling, so the first match in tree order wins; a leaf has count 0 and
            // gives null.
            int count = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                T found = child as T ?? child.FindFirstVisualChild<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// 将指定项滚动到可视区域的中间，TreeView可查找嵌套的子项
        /// </summary>
        public static void ScrollToCenterOfView(this ItemsControl itemsControl, object item)
        {
            FrameworkElement container = ContainerFromItem(itemsControl, item);
            ScrollViewer scrollViewer = itemsControl.FindFirstVisualChild<ScrollViewer>();
            // Returns without scrolling when the item has no generated container, the control has
            // no ScrollViewer, or the container is not inside that viewer.
            if (container == null || scrollViewer == null || !scrollViewer.IsAncestorOf(container))
            {
                return;
            }
            // A tree item is centred on its own header, not on its expanded children.
            FrameworkElement target = (container as TreeViewItem)?.Template?.FindName("PART_Header", container) as FrameworkElement ?? container;
            // Top-left of the target in the viewer's coordinates, i.e. relative to the currently
            // visible area.
            Point topLeft = target.TransformToAncestor(scrollViewer).Transform(new Point(0, 0));
            // Adding the target's position plus half of its size minus the viewport size centres
            // it; the same formula applies to both axes.
            scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + topLeft.X + (target.ActualWidth - scrollViewer.ViewportWidth) / 2);
            // E.g. offset 100, target top at 300, height 20, viewport 200: 100 + 300 + (20 - 200)
            // / 2 = 310, which puts the target at 90..110 inside the 200-high viewport, centred at
            // 100.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + topLeft.Y + (target.ActualHeight - scrollViewer.ViewportHeight) / 2);
        }

        /// <summary>
        /// Tries the control's own generator first, then recurses into every child whose container
        /// is a TreeViewItem, so items in nested branches are found; a branch whose child
        /// containers were not generated yields null.
        /// </summary>
        private static FrameworkElement ContainerFromItem(ItemsControl parent, object item)
        {
            if (parent.ItemContainerGenerator.ContainerFromItem(item) is FrameworkElement container)
            {
                return container;
            }
            foreach (object child in parent.Items)
            {
                if (parent.ItemContainerGenerator.ContainerFromItem(child) is TreeViewItem childItem)
                {
                    container = ContainerFromItem(childItem, item);
                    if (container != null)
                    {
                        return container;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 按指定的比较方式判断是否包含子串
        /// </summary>
        public static bool Contains(this string source, string value, StringComparison comparison)
        {
            // A null source gives false rather than throwing; an empty value matches at index 0,
            // so it gives true for any non-null source.
            return source != null && source.IndexOf(value, comparison) >= 0;
        }
    }
}
