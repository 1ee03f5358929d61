/*
 * A RadioButton with normal, hover and bullet ImageSource properties for its default style, which
 * is found through the DefaultStyleKey override in the static constructor. Each Loaded subscribes
 * a handler that marks KeyDown as handled, and each Unloaded removes it, so this key handling
 * lasts only while the control is in a loaded tree. Unlike ImageCheckBox, it sets no attached
 * click limit and does not touch IsHitTestVisible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NortaRix.Lib.WPF.Toolkits
{
    public class ImageRadioButton : System.Windows.Controls.RadioButton
    {
        /// <summary>
        /// The default is null. Nothing in this class reacts to changes, so the value matters only
        /// to whatever style or template reads it.
        /// </summary>
        public static readonly DependencyProperty NormalBackgroundProperty =
            DependencyProperty.Register("NormalBackground", typeof(ImageSource), typeof(ImageRadioButton), new UIPropertyMetadata());

        /// <summary>
        /// 正常时背景色
        /// </summary>
        public System.Windows.Media.ImageSource NormalBackground
        {
            get { return (System.Windows.Media.ImageSource)GetValue(NormalBackgroundProperty); }
            set { SetValue(NormalBackgroundProperty, value); }
        }

        public static readonly DependencyProperty HoverBackgroundProperty =
            DependencyProperty.Register("HoverBackground", typeof(ImageSource), typeof(ImageRadioButton), new UIPropertyMetadata());

        /// <summary>
        /// 鼠标经过时背景图片
        /// </summary>
        public System.Windows.Media.ImageSource HoverBackground
        {
            get { return (System.Windows.Media.ImageSource)GetValue(HoverBackgroundProperty); }
            set { SetValue(HoverBackgroundProperty, value); }
        }

        public static readonly DependencyProperty BulletImageProperty =
            DependencyProperty.Register("BulletImage", typeof(ImageSource), typeof(ImageRadioButton), new UIPropertyMetadata(null, OnBulletImagePropertyChanged));

        /// <summary>
        /// 指示RadioButton的图片
        /// </summary>
        public System.Windows.Media.ImageSource BulletImage
        {
            get { return (System.Windows.Media.ImageSource)GetValue(BulletImageProperty); }
            set { SetValue(BulletImageProperty, value); }
        }

        private static void OnBulletImagePropertyChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Makes WPF look up a style keyed to ImageRadioButton rather than inheriting the
        /// RadioButton one.
        /// </summary>
        static ImageRadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageRadioButton), new FrameworkPropertyMetadata(typeof(ImageRadioButton)));
        }
        public ImageRadioButton()
        {
            this.Unloaded += ImageRadioButton_Unloaded;
            this.Loaded += ImageRadioButton_Loaded;
        }

        private void ImageRadioButton_Unloaded(object sender, RoutedEventArgs e)
        {
            this.KeyDown -= ImageRadioButton_KeyDown;
        }

        private void ImageRadioButton_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps exactly one subscription when Loaded fires again for
            // the same instance.
            this.KeyDown -= ImageRadioButton_KeyDown;
            this.KeyDown += ImageRadioButton_KeyDown;
        }

        /// <summary>
        /// Instance handlers run after the element's class handling, so this stops the KeyDown from
        /// bubbling on to ancestors as unhandled. It does not block the radio button's own key
        /// response.
        /// </summary>
        private void ImageRadioButton_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void ImageRadioButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isEnabled = bool.Parse(e.NewValue.ToString());

            SetEnable(isEnabled);
        }

        private void SetEnable(bool isEnabled)
        {
        }
    }
}
