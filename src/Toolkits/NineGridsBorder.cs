/*
 * Draws BackgroundImage as a nine-slice picture. SizingMargins cuts the image into four fixed
 * corners, four edges stretched along one axis and a center stretched both ways, laid out over the
 * border's render size. When no margins are set, or the control is smaller than the margins add up
 * to, the whole image is stretched once instead. OnRender builds one frozen ImageBrush per cell,
 * each with a relative Viewbox into the source bitmap, and draws the cells under pixel-snapping
 * guidelines.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NortaRix.Lib.WPF.Toolkits
{
    public class NineGridsBorder : Border
    {
        public ImageSource BackgroundImage
        {
            get { return (ImageSource)GetValue(BackgroundImageProperty); }
            set { SetValue(BackgroundImageProperty, value); }
        }

        /// <summary>
        /// AffectsRender makes a new image, like a new SizingMargins value, run OnRender again.
        /// </summary>
        public static readonly DependencyProperty BackgroundImageProperty = DependencyProperty.Register("BackgroundImage", typeof(ImageSource), typeof(NineGridsBorder), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public Thickness SizingMargins
        {
            get { return (Thickness)GetValue(SizingMarginsProperty); }
            set { SetValue(SizingMarginsProperty, value); }
        }

        /// <summary>
        /// Used both as source pixel counts when slicing the image and as render-size units when
        /// laying out the cells.
        /// </summary>
        public static readonly DependencyProperty SizingMarginsProperty = DependencyProperty.Register("SizingMargins", typeof(Thickness), typeof(NineGridsBorder), new FrameworkPropertyMetadata(new Thickness(), FrameworkPropertyMetadataOptions.AffectsRender));

        private static readonly Thickness _emptyThickness = new Thickness();

        protected override void OnRender(DrawingContext dc)
        {
            // The cast accepts only a BitmapFrame, whose PixelWidth and PixelHeight are read
            // below. Another ImageSource type, or null, returns with nothing drawn. base.OnRender
            // is not called, so the Border's own background and border drawing does not happen in
            // this override.
            BitmapFrame bmp = BackgroundImage as BitmapFrame;
            if (bmp == null) return;

            // 获取渲染区域
            var renderRect = new Rect(0, 0, this.RenderSize.Width, this.RenderSize.Height);

            // 处理未给定情况
            Thickness thick = SizingMargins;
            // Example of the fallback: margins of 10 on each side need at least 20 by 20. A border
            // 15 px wide draws the image stretched over the whole rectangle.
            if (SizingMargins == _emptyThickness
                || renderRect.Width < (thick.Left + thick.Right)
                || renderRect.Height < (thick.Top + thick.Bottom))
            {
                ImageBrush ib = new ImageBrush(bmp);
                if (ib.CanFreeze)
                    ib.Freeze();
                dc.DrawRectangle(ib, null, renderRect);
                return;
            }

            #region 计算辅助线
            var verLines = new[]
            {
                0,
                thick.Left,
                renderRect.Width - thick.Right,
                renderRect.Width
            };
            var horLines = new[]
            {
                0,
                thick.Top,
                renderRect.Height - thick.Bottom,
               renderRect.Height
            };
            // Guidelines at the slice boundaries snap the cell edges to device pixels, which keeps
            // neighboring cells from blurring at their joins. The Pop after the loop removes them;
            // the fallback returns before the push, so it needs no Pop.
            var ge = new GuidelineSet(verLines, horLines);
            ge.Freeze();
            dc.PushGuidelineSet(ge);
            #endregion

            #region 获取图片长宽
            var imageWidth = bmp.PixelWidth;
            var imageHeight = bmp.PixelHeight;
            #endregion

            #region 定义数组(方便绘制)
            // Viewbox lines are fractions of the image, because ImageBrush uses relative Viewbox
            // units by default. Example: a 30x30 image with margins of 10 gives 0, 1/3, 2/3 and 1.
            // Drawn at 100x50, the target columns are 0, 10, 90, 100 and the rows 0, 10, 40, 50,
            // so the 10x10 source center is stretched to 80x30.
            var verViewboxLine = new[]
            {
                0,
                thick.Left / imageWidth,
                (imageWidth - thick.Right) / imageWidth,
                1
            };
            var horViewboxLine = new[]
            {
                0,
                thick.Top / imageHeight,
                (imageHeight - thick.Bottom) / imageHeight,
                1
            };

            var rectHorLine = new[]
            {
                renderRect.Left,
                renderRect.Left + thick.Left,
                renderRect.Right - thick.Right,
                renderRect.Right
            };
            var rectVerLines = new[]
            {
                renderRect.Top,
                renderRect.Top + thick.Top,
                renderRect.Bottom - thick.Bottom,
                renderRect.Bottom
            };
            #endregion

            // The outer loop walks rows, taken from the horizontal line arrays, and the inner loop
            // walks columns. Math.Max(0, …) keeps a width or height from going negative when the
            // margins exceed the image or the render size.
            for (int verIndex = 0; verIndex < 3; verIndex++)
            {
                // The scaling mode is set before Freeze, because a frozen brush can no longer be
                // changed.
                for (int horIndex = 0; horIndex < 3; horIndex++)
                {
                    // 创建ImageBrush，指定要绘制的区域
                    var ib = new ImageBrush(bmp)
                    {
                        Viewbox = new Rect(verViewboxLine[horIndex], horViewboxLine[verIndex], Math.Max(0, verViewboxLine[horIndex + 1] - verViewboxLine[horIndex]), Math.Max(0, horViewboxLine[verIndex + 1] - horViewboxLine[verIndex])),
                    };
                    // 设置倍在倍图显示模式
                    RenderOptions.SetBitmapScalingMode(ib, BitmapScalingMode.NearestNeighbor);
                    // 在可以的情况下，冻结(大大提高性能 - 依赖:PresentationFramework)
                    if (ib.CanFreeze)
                        ib.Freeze();

                    // 绘制ImageBrush
                    dc.DrawRectangle(ib, null, new Rect(rectHorLine[horIndex], rectVerLines[verIndex], Math.Max(0, rectHorLine[horIndex + 1] - rectHorLine[horIndex]), Math.Max(0, rectVerLines[verIndex + 1] - rectVerLines[verIndex])));
                }
            }
            // 完成绘制操作
            dc.Pop();
        }

        public NineGridsBorder()
            : base()
        {
            this.ClipToBounds = true;
        }
    }
}
