/*
 * A Button that carries three images for its normal, hover and pressed looks. The properties have
 * no default values or change callbacks, so the images appear only through whatever template the
 * style keyed by ImageButton binds them to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NortaRix.Lib.WPF.Toolkits
{
    public class ImageButton : Button
    {
        public static readonly DependencyProperty NormalImageProperty;
        public static readonly DependencyProperty HoverImageProperty;
        public static readonly DependencyProperty DownImageProperty;

        public ImageSource NormalImage
        {
            get => (ImageSource) GetValue(NormalImageProperty);
            set => SetValue(NormalImageProperty, value);
        }

        public ImageSource HoverImage
        {
            get => (ImageSource) GetValue(HoverImageProperty);
            set => SetValue(HoverImageProperty, value);
        }

        public ImageSource DownImage
        {
            get => (ImageSource) GetValue(DownImageProperty);
            set => SetValue(DownImageProperty, value);
        }

        static ImageButton()
        {
            // Registered without metadata, so each image starts null.
            NormalImageProperty = DependencyProperty.Register("NormalImage", typeof(ImageSource), typeof(ImageButton));
            HoverImageProperty = DependencyProperty.Register("HoverImage", typeof(ImageSource), typeof(ImageButton));
            DownImageProperty = DependencyProperty.Register("DownImage", typeof(ImageSource), typeof(ImageButton));
            // Redirects default style lookup from Button to a style keyed by ImageButton, where
            // the template that uses the three images would be defined.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }
    }
}
