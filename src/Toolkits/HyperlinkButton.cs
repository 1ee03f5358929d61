/*
 * A Button that shows text and, when clicked with no Command set, opens its NavigateUri through
 * LibHelper.OpenUrlInBrowser. Text, trimming, wrapping and the hover and pressed foreground
 * brushes are dependency properties for the control template to use; the static constructor
 * registers them and points the default style at this type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NortaRix.Lib.WPF.Helpers;

namespace NortaRix.Lib.WPF.Toolkits
{
    /// <summary>
    /// These attributes declare that a template is expected to supply TextBlocks with these three
    /// names.
    /// </summary>
    [TemplatePart(Name = "PART_NORMAL", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_HOVER", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_DOWN", Type = typeof(TextBlock))]
    public class HyperlinkButton : Button
    {
        public static readonly DependencyProperty TextProperty;
        public static readonly DependencyProperty TextTrimmingProperty;
        public static readonly DependencyProperty TextWrappingProperty;
        public static readonly DependencyProperty HoverForegroundProperty;
        public static readonly DependencyProperty DownForegroundProperty;
        public static readonly DependencyProperty NavigateUriProperty;

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public TextTrimming TextTrimming
        {
            get => (TextTrimming) GetValue(TextTrimmingProperty);
            set => SetValue(TextTrimmingProperty, value);
        }

        public TextWrapping TextWrapping
        {
            get => (TextWrapping) GetValue(TextWrappingProperty);
            set => SetValue(TextWrappingProperty, value);
        }

        public Brush HoverForeground
        {
            get => (Brush) GetValue(HoverForegroundProperty);
            set => SetValue(HoverForegroundProperty, value);
        }

        public Brush DownForeground
        {
            get => (Brush) GetValue(DownForegroundProperty);
            set => SetValue(DownForegroundProperty, value);
        }

        public string NavigateUri
        {
            get => (string) GetValue(NavigateUriProperty);

            set => SetValue(NavigateUriProperty, value);
        }

        static HyperlinkButton()
        {
            TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(HyperlinkButton), new UIPropertyMetadata(string.Empty));
            // Defaults are empty Text, CharacterEllipsis trimming and no wrapping; the two brushes
            // and NavigateUri start null.
            TextTrimmingProperty = DependencyProperty.Register("TextTrimming", typeof(TextTrimming), typeof(HyperlinkButton), new PropertyMetadata(TextTrimming.CharacterEllipsis));
            TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(HyperlinkButton), new PropertyMetadata(TextWrapping.NoWrap));
            HoverForegroundProperty = DependencyProperty.Register("HoverForeground", typeof(Brush), typeof(HyperlinkButton), new UIPropertyMetadata());
            DownForegroundProperty = DependencyProperty.Register("DownForeground", typeof(Brush), typeof(HyperlinkButton), new UIPropertyMetadata());
            NavigateUriProperty = DependencyProperty.Register("NavigateUri", typeof(string), typeof(HyperlinkButton), new PropertyMetadata(null));
            // Without this override the control would take Button's default style instead of a
            // style keyed by HyperlinkButton.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HyperlinkButton), new FrameworkPropertyMetadata(typeof(HyperlinkButton)));
        }

        protected override void OnClick()
        {
            // base.OnClick raises Click and executes Command before any browser opening, so Click
            // handlers always run first.
            base.OnClick();

            // A set Command takes precedence: NavigateUri is ignored even when both are given.
            if (Command != null)
            {
                return;
            }

            // NavigateUri is passed as it is, null included when it was never set.
            LibHelper.OpenUrlInBrowser(NavigateUri);
        }
    }
}
