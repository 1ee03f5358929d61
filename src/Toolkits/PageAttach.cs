/*
 * Stores a read-only string-to-string dictionary on a Page through a typed attached property;
 * there is no change callback, so it only holds the value for other code to read.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using NortaRix.Lib.WPF.Helpers;

namespace NortaRix.Lib.WPF.Toolkits
{
    public static class PageAttach
    {
        /// <summary>
        /// Defaults to null, so GetRequestsProperty returns null for any Page never given a
        /// dictionary.
        /// </summary>
        public static readonly DependencyProperty RequestsPropertyProperty =
            DependencyProperty.RegisterAttached("RequestsProperty", typeof(ReadOnlyDictionary<string, string>), typeof(PageAttach),
                new PropertyMetadata(null));

        public static ReadOnlyDictionary<string, string> GetRequestsProperty(Page obj)
        {
            return (ReadOnlyDictionary<string, string>)obj.GetValue(RequestsPropertyProperty);
        }

        public static void SetRequestsProperty(Page obj, ReadOnlyDictionary<string, string> value)
        {
            obj.SetValue(RequestsPropertyProperty, value);
        }

    }
}
