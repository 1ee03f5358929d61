using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NortaRix.Lib.WPF.Converters
{
    /// <summary>
    ///  多值
    /// </summary>
    public class NumericEquationMultiConverter : BaseConverter, IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than two values gives UnsetValue. Only the first two values are compared.
            if (values == null || values.Length < 2) return DependencyProperty.UnsetValue;
            var parAry = parameter?.ToString()?.Trim();
            // Unset inputs become NaN, which makes every comparison false except "!=", which
            // becomes true. This writes into the caller's array.
            if (values[0] == DependencyProperty.UnsetValue) values[0] = double.NaN;
            if (values[1] == DependencyProperty.UnsetValue) values[1] = double.NaN;
            // Each value goes through ToString and double.TryParse, so strings and any numeric type
            // work. For example, "3" and 5 with ">=" gives false. A null or non-numeric value gives
            // UnsetValue. A missing parameter means "==".
            if (!double.TryParse(values[0]?.ToString(), out var a) || !double.TryParse(values[1]?.ToString(), out var b)) return DependencyProperty.UnsetValue;
            if (parAry == null || parAry == "==") return a == b;
            if (parAry == ">") return a > b;
            if (parAry == "<") return a < b;
            if (parAry == ">=") return a >= b;
            if (parAry == "<=") return a <= b;
            if (parAry == "!=") return !(a == b);
            // An operator that isn't recognised yields true for any two numbers.
            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
