/*
 * A CheckBox that carries three image properties (normal background, hover background and bullet
 * image) for a style picked up through the DefaultStyleKey override. While the control is loaded
 * it marks KeyDown as handled and sets the ButtonClickLimitAttach MinMilliseconds value on itself
 * to 300. On unload it removes the key handler and sets that value back to 0.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NortaRix.Lib.WPF.Toolkits
{
    public class ImageCheckBox : System.Windows.Controls.CheckBox
    {
        /// <summary>
        /// Registered with empty metadata, so the default is null. Nothing in this class reacts
        /// when it changes; only a style or template that reads it uses the value.
        /// </summary>
        public static readonly DependencyProperty NormalBackgroundProperty =
            DependencyProperty.Register("NormalBackground", typeof(ImageSource), typeof(ImageCheckBox), new UIPropertyMetadata());

        /// <summary>
        /// 正常的背景图片
        /// </summary>
        public System.Windows.Media.ImageSource NormalBackground
        {
            get { return (System.Windows.Media.ImageSource)GetValue(NormalBackgroundProperty); }
            set { SetValue(NormalBackgroundProperty, value); }
        }

        public static readonly DependencyProperty HoverBackgroundProperty =
            DependencyProperty.Register("HoverBackground", typeof(ImageSource), typeof(ImageCheckBox), new UIPropertyMetadata());

        /// <summary>
        /// 鼠标经过时背景图片
        /// </summary>
        public System.Windows.Media.ImageSource HoverBackground
        {
            get { return (System.Windows.Media.ImageSource)GetValue(HoverBackgroundProperty); }
            set { SetValue(HoverBackgroundProperty, value); }
        }

        public static readonly DependencyProperty BulletImageProperty =
            DependencyProperty.Register("BulletImage", typeof(ImageSource), typeof(ImageCheckBox), new UIPropertyMetadata(null, OnBulletImagePropertyChanged));

        /// <summary>
        /// 指示CheckBox的图片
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
        /// Points the default style key at this type, so WPF looks up a style keyed to
        /// ImageCheckBox instead of using the plain CheckBox style.
        /// </summary>
        static ImageCheckBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageCheckBox), new FrameworkPropertyMetadata(typeof(ImageCheckBox)));
        }
        /// <summary>
        /// The handlers are attached on each load rather than here, so the KeyDown handler exists
        /// only while the control is in a loaded tree.
        /// </summary>
        public ImageCheckBox()
        {
            Loaded += ImageCheckBox_Loaded;
            Unloaded += ImageCheckBox_Unloaded;
        }
        /// <summary>
        /// Marks each KeyDown that reaches this instance handler as handled. Handlers further up
        /// the bubbling route that ignore handled events then never see it.
        /// </summary>
        private void ImageCheckBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) { e.Handled= true; }

        private void ImageCheckBox_Unloaded(object sender, RoutedEventArgs e)
        {
            KeyDown -= ImageCheckBox_KeyDown;

            ButtonClickLimitAttach.SetMinMilliseconds(this, 0);
        }

        private void ImageCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once for the same instance, for example after it is moved
            // to another parent. Removing the handler first keeps a single KeyDown subscription.
            KeyDown -= ImageCheckBox_KeyDown;
            KeyDown += ImageCheckBox_KeyDown;

            IsHitTestVisible = true;
            ButtonClickLimitAttach.SetMinMilliseconds(this, 300);
        }

        private void ImageCheckBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isEnabled = bool.Parse(e.NewValue.ToString());

            SetEnable(isEnabled);
        }

        private void SetEnable(bool isEnabled)
        {
        }
    }
}
