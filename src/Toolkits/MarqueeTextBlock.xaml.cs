/*
 * Shows a string either as a static text block or, when the string overflows, as a text block
 * sliding inside a canvas driven by a storyboard. Every change of MarqueeType, Text, size or load
 * state goes through UpdateMarqueeType. That method tears down any running storyboard with
 * RemoveAnimation and then builds a fresh one through StartMarquee, so each change restarts the
 * scroll from the beginning. MarqueeBehavior can drive MarqueeType from mouse enter and leave.
 * During horizontal scrolling, a watcher on the moving block's Canvas.Left switches between three
 * shared fade masks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace NortaRix.Lib.WPF.Toolkits
{
    public partial class MarqueeTextBlock : UserControl
    {

        // Animation
        private Storyboard _sb = null;
        // Brushes
        private static LinearGradientBrush _horLeftOpacityMask;
        /// <summary>
        /// These static brushes, together with the left mask above, are built once in the static
        /// constructor. They are frozen so every instance can share them.
        /// </summary>
        private static LinearGradientBrush _horMiddleOpacityMask;
        private static LinearGradientBrush _horRightOpacityMask;
        // Marquee type
        public static readonly DependencyProperty MarqueeTypeProperty = DependencyProperty.Register("MarqueeType", typeof(MarqueeTypeEnum), typeof(MarqueeTextBlock), new PropertyMetadata(MarqueeTypeEnum.None, (ss, ee) =>
        {
            (ss as MarqueeTextBlock).UpdateMarqueeType();
        }));
        /// <summary>
        /// 滚动类型
        /// </summary>
        public MarqueeTypeEnum MarqueeType
        {
            get { return (MarqueeTypeEnum)GetValue(MarqueeTypeProperty); }
            set { SetValue(MarqueeTypeProperty, value); }
        }
        // Marquee behavior
        public static readonly DependencyProperty MarqueeBehaviorProperty = DependencyProperty.Register("MarqueeBehavior", typeof(MarqueeBehaviorEnum), typeof(MarqueeTextBlock), new PropertyMetadata(MarqueeBehaviorEnum.None, (ss, ee) =>
        {
            (ss as MarqueeTextBlock).OnMarqueeBehaviorChanged((MarqueeBehaviorEnum)ee.NewValue);
        }));
        /// <summary>
        /// 滚动行为类型
        /// </summary>
        public MarqueeBehaviorEnum MarqueeBehavior
        {
            get { return (MarqueeBehaviorEnum)GetValue(MarqueeBehaviorProperty); }
            set { SetValue(MarqueeBehaviorProperty, value); }
        }
        /// <summary>
        /// Called with the value just stored, so MarqueeBehavior already equals newValue when it is
        /// read below. Unsubscribing first keeps at most one pair of mouse handlers. Switching to
        /// None only removes the handlers and leaves MarqueeType unchanged, so a marquee that is
        /// running keeps running.
        /// </summary>
        private void OnMarqueeBehaviorChanged(MarqueeBehaviorEnum newValue)
        {
            MouseEnter -= MarqueeTextBlock_MouseEnter;
            MouseLeave -= MarqueeTextBlock_MouseLeave;
            // 关闭定制模式
            if (newValue == MarqueeBehaviorEnum.None)
                return;
            // 定制模式开启
            if (MarqueeBehavior == MarqueeBehaviorEnum.MouseEnterLeftToRight || MarqueeBehavior == MarqueeBehaviorEnum.MouseEnterTopToBottom)
            {
                MouseEnter += MarqueeTextBlock_MouseEnter;
                MouseLeave += MarqueeTextBlock_MouseLeave;
            }
        }
        /// <summary>
        /// Setting None runs UpdateMarqueeType through the property callback, which removes the
        /// storyboard and shows the static text again.
        /// </summary>
        private void MarqueeTextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            MarqueeType = MarqueeTypeEnum.None;
        }
        /// <summary>
        /// Maps each hover behavior to the matching scroll type. The MarqueeType change callback
        /// then starts the animation.
        /// </summary>
        private void MarqueeTextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            switch (MarqueeBehavior)
            {
                case MarqueeBehaviorEnum.MouseEnterLeftToRight:
                    MarqueeType = MarqueeTypeEnum.LeftToRight;
                    break;
                case MarqueeBehaviorEnum.MouseEnterTopToBottom:
                    MarqueeType = MarqueeTypeEnum.TopToBottom;
                    break;
            }
        }

        // Marquee content
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(MarqueeTextBlock), new PropertyMetadata(string.Empty, (ss, ee) =>
        {
            // Deferred at Background priority so the layout pass for the new text runs first.
            // UpdateMarqueeType then reads ActualWidth and ActualHeight of the new text rather
            // than the old.
            ss.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                (ss as MarqueeTextBlock).UpdateMarqueeType();
            }));
        }));
        /// <summary>
        /// 文本
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public static readonly DependencyProperty TextTrimmingProperty = DependencyProperty.Register("TextTrimming", typeof(TextTrimming),
            typeof(MarqueeTextBlock), new PropertyMetadata(TextTrimming.CharacterEllipsis));
        /// <summary>
        /// 文本剪切方式
        /// </summary>
        public TextTrimming TextTrimming
        {
            get { return (TextTrimming)GetValue(TextTrimmingProperty); }
            set { SetValue(TextTrimmingProperty, value); }
        }

        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping),
            typeof(MarqueeTextBlock), new PropertyMetadata(TextWrapping.NoWrap));
        /// <summary>
        /// 文本换行方式
        /// </summary>
        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        /// <summary>
        /// Registered with null metadata, so the default is the enum's zero value,
        /// TextAlignment.Left.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment),
            typeof(MarqueeTextBlock), null);
        /// <summary>
        /// 文本对齐方式
        /// </summary>
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        // Marquee speed
        public static readonly DependencyProperty MarqueeSpeedInSecondProperty = DependencyProperty.Register("MarqueeSpeedInSecond", typeof(double),
            typeof(MarqueeTextBlock), new PropertyMetadata(20.0));
        /// <summary>
        /// 滚动速度
        /// </summary>
        public double MarqueeSpeedInSecond
        {
            get { return (double)GetValue(MarqueeSpeedInSecondProperty); }
            // Values below 1 set through this wrapper are raised to 1, which keeps the per-second
            // division in the scroll durations positive. For example, 0.5 becomes 1 and 100 px
            // then takes 100 s.
            set { SetValue(MarqueeSpeedInSecondProperty, Math.Max(1, value)); }
        }
        /// <summary>
        /// Both the descriptor and the exact delegate passed to AddValueChanged are kept, because
        /// RemoveValueChanged needs that same delegate instance to unhook the watcher.
        /// </summary>
        private DependencyPropertyDescriptor _dpdCanvasLeft;
        private EventHandler _canvasLeftChanged;

        static MarqueeTextBlock()
        {
            #region -- OpacityMask -- 
            // Left mask: opaque from 0 to 0.85, fading to transparent at the right edge. It is
            // used while the text sits at its start and more text lies to the right.
            _horLeftOpacityMask = new LinearGradientBrush();
            _horLeftOpacityMask.StartPoint = new Point(0, 0);
            _horLeftOpacityMask.EndPoint = new Point(1, 0);
            _horLeftOpacityMask.GradientStops.Add(new GradientStop { Color = Colors.White, Offset = 0.0 });
            _horLeftOpacityMask.GradientStops.Add(new GradientStop { Color = Colors.White, Offset = 0.85 });
            _horLeftOpacityMask.GradientStops.Add(new GradientStop { Color = Colors.Transparent, Offset = 1 });
            if (_horLeftOpacityMask.CanFreeze)
                _horLeftOpacityMask.Freeze();

            // Middle mask: transparent at both ends and opaque between 0.15 and 0.85. It is used
            // while text is hidden on both sides.
            _horMiddleOpacityMask = new LinearGradientBrush();
            _horMiddleOpacityMask.StartPoint = new Point(0, 0);
            _horMiddleOpacityMask.EndPoint = new Point(1, 0);
            _horMiddleOpacityMask.GradientStops.Add(new GradientStop { Color = Colors.Transparent, Offset = 0 });
            _horMiddleOpacityMask.GradientStops.Add(new GradientStop { Color = Colors.White, Offset = 0.15 });
            _horMiddleOpacityMask.GradientStops.Add(new GradientStop { Color = Colors.White, Offset = 0.85 });
            _horMiddleOpacityMask.GradientStops.Add(new GradientStop { Color = Colors.Transparent, Offset = 1 });
            if (_horMiddleOpacityMask.CanFreeze)
                _horMiddleOpacityMask.Freeze();

            // Right mask: fades only the left 15%. It is used once the text is within 10 px of its
            // far end.
            _horRightOpacityMask = new LinearGradientBrush();
            _horRightOpacityMask.StartPoint = new Point(0, 0);
            _horRightOpacityMask.EndPoint = new Point(1, 0);
            _horRightOpacityMask.GradientStops.Add(new GradientStop { Color = Colors.Transparent, Offset = 0.0 });
            _horRightOpacityMask.GradientStops.Add(new GradientStop { Color = Colors.White, Offset = 0.15 });
            _horRightOpacityMask.GradientStops.Add(new GradientStop { Color = Colors.White, Offset = 1 });
            if (_horRightOpacityMask.CanFreeze)
                _horRightOpacityMask.Freeze();
            #endregion

            Type ownerType = typeof(MarqueeTextBlock);
            TextBlock.ForegroundProperty.AddOwner(ownerType);
            TextBlock.FontWeightProperty.AddOwner(ownerType);
        }

        public MarqueeTextBlock()
        {
            InitializeComponent();

            // Copied once at construction, so tbmarquee gets the TextTrimming default. This line
            // does not carry later TextTrimming values over to tbmarquee.
            this.tbmarquee.TextTrimming = this.TextTrimming;

            this.Loaded += MarqueeTextBlock_Loaded;
            this.Unloaded += MarqueeTextBlock_Unloaded;
        }

        /// <summary>
        /// Each resize restarts the marquee from its start, because the widths that decide whether
        /// and how far to scroll may have changed.
        /// </summary>
        private void MarqueeTextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateMarqueeType();
        }

        private void MarqueeTextBlock_Unloaded(object sender, RoutedEventArgs e)
        {
            this.SizeChanged -= MarqueeTextBlock_SizeChanged;
            RemoveAnimation();
            // The descriptor's registry would keep this control alive; the next start hooks it
            // again.
            _dpdCanvasLeft?.RemoveValueChanged(this.tbmarquee, _canvasLeftChanged);
            _dpdCanvasLeft = null;
        }

        private void MarqueeTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // Removed before UpdateMarqueeType and added after, so a repeated Loaded never leaves
            // two SizeChanged subscriptions.
            this.SizeChanged -= MarqueeTextBlock_SizeChanged;
            UpdateMarqueeType();
            this.SizeChanged += MarqueeTextBlock_SizeChanged;
        }

        private void RemoveAnimation()
        {
            // Does nothing when there is no storyboard, so the position reset, mask clearing and
            // visibility swap below run only after an animation was started.
            if (_sb != null)
            {
                // 移除动画应用的控件
                _sb.Remove(this.tbmarquee);
                // 移除动画集合内所有动画
                _sb.Children.Clear();
                // 释放动画集合
                _sb = null;
                // 将Canvas所有依赖属性恢复至默认值
                this.tbmarquee.ClearValue(Canvas.LeftProperty);
                this.tbmarquee.ClearValue(Canvas.RightProperty);
                this.tbmarquee.ClearValue(Canvas.TopProperty);
                this.tbmarquee.ClearValue(Canvas.BottomProperty);
                // 将水平、垂直位置偏移量设置为初始状态
                Canvas.SetLeft(this.tbmarquee, 0.0);
                // The Left reset just above can fire the Canvas.Left watcher, which may assign a
                // mask to Root. Clearing the mask after these resets means that mask does not
                // remain.
                Canvas.SetTop(this.tbmarquee, 0.0);
                // 清除遮罩
                Root.OpacityMask = null;
                // 将普通输出取消隐藏
                this.tbNormal.Visibility = System.Windows.Visibility.Visible;
                // 将动画输出进行隐藏
                this.canMain.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Before loading, the sizes this method needs have not been laid out, so it only tears
        /// down and returns. The Loaded handler calls it again.
        /// </summary>
        private void UpdateMarqueeType()
        {
            if (!this.IsLoaded)
            {
                RemoveAnimation();
                return;
            }

            // Vertically centers the moving text in the canvas when the text is shorter. For
            // example, a 30 px canvas and 20 px text give a top margin of 5. When the text is as
            // tall or taller, the margin from an earlier call stays.
            var margin = canMain.ActualHeight - tbmarquee.ActualHeight;
            if (margin > 0)
            {
                tbmarquee.Margin = new Thickness(0, margin / 2, 0, 0);
            }

            // The old storyboard is removed before StartMarquee assigns a new one to _sb. After
            // that reassignment, the previous storyboard could no longer be reached through _sb to
            // stop it.
            RemoveAnimation();
            StartMarquee();
        }
        private void StartMarquee()
        {
            switch (MarqueeType)
            {
                case MarqueeTypeEnum.LeftToRight:
                    LeftToRightMarquee();
                    break;
                case MarqueeTypeEnum.TopToBottom:
                    TopToBottomMarquee();
                    break;
                // None, or any other value without an animation, shows the static text and hides
                // the canvas.
                default:
                    // 将普通输出取消隐藏
                    this.tbNormal.Visibility = System.Windows.Visibility.Visible;
                    // 将动画输出进行隐藏
                    this.canMain.Visibility = System.Windows.Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Hooked once while loaded; the null check keeps later starts from adding more watchers.
        /// The watcher picks the fade mask from the current Canvas.Left.
        /// </summary>
        private void BindingCanvasLeftDescriptor()
        {
            if (_dpdCanvasLeft != null)
                return;
            // The descriptor is looked up with TextBlock as the target type. Its ValueChanged
            // fires whenever tbmarquee's effective Canvas.Left changes, including changes from the
            // running animation, so the mask follows the text as it slides.
            _dpdCanvasLeft = DependencyPropertyDescriptor.FromProperty(Canvas.LeftProperty, typeof(TextBlock));
            _dpdCanvasLeft.AddValueChanged(this.tbmarquee, _canvasLeftChanged = (a, b) =>
             {
                 if (MarqueeType == MarqueeTypeEnum.None)
                 {
                     Root.OpacityMask = null;
                     return;
                 }

                 // Example: text 300 px wide in a 200 px canvas leaves 100 px hidden. Left 0 picks
                 // the left mask, Left from -90 to -100 picks the right mask, and anything in
                 // between picks the middle mask.
                 var unVisiableLength = tbmarquee.ActualWidth - canMain.ActualWidth;
                 if (unVisiableLength < 0)
                 {
                     Root.OpacityMask = null;
                     return;
                 }

                 var left = Canvas.GetLeft(this.tbmarquee);
                 // An exact 0 matches both the start position set by RemoveAnimation and the
                 // slide's From value.
                 if (left == 0)
                 {
                     Root.OpacityMask = _horLeftOpacityMask;
                     return;
                 }

                 if (left <= -unVisiableLength + 10)
                 {
                     Root.OpacityMask = _horRightOpacityMask;
                     return;
                 }

                 Root.OpacityMask = _horMiddleOpacityMask;
             });
        }
        /// <summary>
        /// 从左往右滚动
        /// </summary>
        private void LeftToRightMarquee()
        {
            // When the text fits, this returns without hiding the static text or showing the
            // canvas, so nothing scrolls.
            var unVisiableLength = tbmarquee.ActualWidth - canMain.ActualWidth;
            if (unVisiableLength <= 0)
                return;

            // 将普通输出进行隐藏
            this.tbNormal.Visibility = System.Windows.Visibility.Collapsed;
            // 将动画输出进行显示
            this.canMain.Visibility = System.Windows.Visibility.Visible;
            // 处理绑定以调整遮罩显示逻辑
            BindingCanvasLeftDescriptor();

            // 动画容器
            _sb = new Storyboard();

            // 位移动画
            var da = new DoubleAnimation();
            // The slide waits 150 ms, then moves Left from 0 to minus the hidden width at
            // MarqueeSpeedInSecond pixels per second. It never lasts less than 0.8 s: 10 px at 20
            // px/s would take 0.5 s and is raised to 0.8 s.
            da.From = 0;
            da.To = -unVisiableLength;
            da.BeginTime = TimeSpan.FromMilliseconds(150);
            da.Duration = TimeSpan.FromSeconds(Math.Max(0.8, unVisiableLength / MarqueeSpeedInSecond));

            Storyboard.SetTarget(da, this.tbmarquee);
            Storyboard.SetTargetProperty(da, new PropertyPath(Canvas.LeftProperty));
            _sb.Children.Add(da);

            // 滚动结束后暂停动画
            da = new DoubleAnimation();
            da.From = -unVisiableLength;
            da.To = -unVisiableLength;
            // Holds at the far end once the slide is over. One pass lasts 0.15 s, the slide and a
            // 0.15 s hold: 100 px at 20 px/s gives 5.3 s each way and 10.6 s per round trip with
            // AutoReverse.
            da.BeginTime = TimeSpan.FromSeconds(0.15 + Math.Max(0.8, unVisiableLength / MarqueeSpeedInSecond));
            da.Duration = TimeSpan.FromMilliseconds(150);

            Storyboard.SetTarget(da, this.tbmarquee);
            Storyboard.SetTargetProperty(da, new PropertyPath(Canvas.LeftProperty));
            _sb.Children.Add(da);

            // 动画参数
            _sb.AutoReverse = true;
            // With AutoReverse, the whole timeline plays backward afterward, so the text returns
            // to 0 at the same speed, and Forever loops this until RemoveAnimation. Begin is
            // called below with isControllable true on tbmarquee, which is what lets
            // Remove(tbmarquee) stop it later.
            _sb.RepeatBehavior = RepeatBehavior.Forever;

            // 启动动画
            _sb.Begin(this.tbmarquee, true);
        }
        /// <summary>
        /// 从上往下滚动
        /// </summary>
        private void TopToBottomMarquee()
        {
            // Same pattern as the horizontal case, but on Canvas.Top, with no start delay, no end
            // hold and no fade-mask watcher.
            var unVisiableHeight = tbmarquee.ActualHeight - canMain.ActualHeight;

            if (unVisiableHeight <= 0)
                return;
            // 将普通输出进行隐藏
            this.tbNormal.Visibility = System.Windows.Visibility.Collapsed;
            // 将动画输出进行显示
            this.canMain.Visibility = System.Windows.Visibility.Visible;

            // 动画容器
            _sb = new Storyboard();

            // 位移动画
            var da = new DoubleAnimation();
            da.From = 0;
            da.To = -unVisiableHeight;
            // Top goes from 0 to a negative value, so the text moves up to reveal its lower part
            // and then back down. For example, 60 px of hidden height at 20 px/s takes 3 s up and
            // 3 s back per loop.
            da.Duration = TimeSpan.FromSeconds(Math.Max(0.8, unVisiableHeight / MarqueeSpeedInSecond));
            Storyboard.SetTarget(da, this.tbmarquee);
            Storyboard.SetTargetProperty(da, new PropertyPath(Canvas.TopProperty));
            _sb.Children.Add(da);

            // 动画参数
            _sb.AutoReverse = true;
            _sb.RepeatBehavior = RepeatBehavior.Forever;
            // 启动动画
            _sb.Begin(this.tbmarquee, true);
        }

        /// <summary>
        /// 滚动行为类型
        /// </summary>
        public enum MarqueeBehaviorEnum
        {
            /// <summary>
            /// Only the two MouseEnter values subscribe the mouse handlers; None removes them.
            /// </summary>
            None = 0,
            MouseEnterLeftToRight = 1,
            MouseEnterTopToBottom = 2,
        }

        /// <summary>
        /// 滚动类型
        /// </summary>
        public enum MarqueeTypeEnum
        {
            /// <summary>
            /// LeftToRight and TopToBottom start an animation only when the text overflows the
            /// canvas in the matching direction.
            /// </summary>
            None = 0,
            LeftToRight = 1,
            TopToBottom = 2,
        }
    }
}
