/*
 * Places every child in the same area, one over another. Measure reports the largest width and the
 * largest height any child asks for, and arrange gives each child the whole final rectangle at the
 * origin.
 */
using NortaRix.Lib.WPF.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NortaRix.Lib.WPF.Toolkits
{
    /// <summary>
    /// 只试用折叠和单个子元素的情况
    /// </summary>
    public class SimplePanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            Size allchildrenSize = new Size();

            foreach (UIElement child in this.InternalChildren)
            {
                if (child != null)
                {
                    child.Measure(availableSize);
                    // Width and height are maxed separately, so children wanting 100x20 and 40x60
                    // make the panel ask for 100x60.
                    allchildrenSize.Width = Math.Max(allchildrenSize.Width, child.DesiredSize.Width);
                    allchildrenSize.Height = Math.Max(allchildrenSize.Height, child.DesiredSize.Height);
                }
            }

            return allchildrenSize;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            foreach (UIElement child in this.InternalChildren)
            {
                // Null children are skipped, as in measure, and each child gets the full arranged
                // size.
                child?.Arrange(new Rect(arrangeSize));
            }

            return arrangeSize;
        }
    }
}
