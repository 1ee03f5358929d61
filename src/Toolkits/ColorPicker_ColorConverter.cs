/*
 * Exposes a Color to one-way bindings as one part picked by the converter parameter, compared
 * case-insensitively: "r", "g" or "b" give that channel as a byte, "hex" gives a lowercase
 * "#rrggbb" string without alpha, and anything else, null included, gives
 * DependencyProperty.UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace NortaRix.Lib.WPF.Toolkits
{
    public class ColorPicker_ColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws when value is null or not a boxed Color.
            var color = (Color) value;
            string part = parameter?.ToString();
            if (string.Equals(part, "r", StringComparison.OrdinalIgnoreCase))
                return color.R;
            if (string.Equals(part, "g", StringComparison.OrdinalIgnoreCase))
                return color.G;
            if (string.Equals(part, "b", StringComparison.OrdinalIgnoreCase))
                return color.B;
            // Example: R=255, G=8, B=0 gives "#ff0800", since "x2" pads each byte to two lowercase
            // hex digits.
            if (string.Equals(part, "hex", StringComparison.OrdinalIgnoreCase)) return "#" + color.R.ToString("x2") + color.G.ToString("x2") + color.B.ToString("x2");
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
