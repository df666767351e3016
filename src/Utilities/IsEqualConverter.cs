/*
 * Multi-binding converter that returns true when the first two bound values have equal string
 * forms, so the int 3 and the string "3" match; two nulls also match, extra values are ignored and
 * ConvertBack is unsupported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SchoolUI.Utilities
{
    public class IsEqualConverter : IMultiValueConverter
    {
        public object Convert(object?[] values, Type targetType, object? parameter, CultureInfo? culture)
        {
            if (values.Length < 2)
                return false;

            return values[0]?.ToString() == values[1]?.ToString();
        }

        public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo? culture)
        {
            throw new NotImplementedException();
        }
    }
}
