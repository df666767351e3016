using System;
using System.Globalization;
using System.Windows.Data;
using SchoolUI.Models;

namespace SchoolUI.Utilities
{
    /// <summary>
    /// Builds the (item, type) pair that ScholarshipPageModel.DocumentDisplayCommand takes, from a
    /// MultiBinding of the application item and a document key such as "photo" or "bcert".
    /// </summary>
    public class DocumentRequestConverter : IMultiValueConverter
    {
        public object Convert(object?[] values, Type targetType, object? parameter, CultureInfo? culture)
        {
            // A pair is returned even before the item is bound: a null parameter would make the
            // command's CanExecute false for this value-type argument, and the button may not
            // ask again when the parameter arrives.
            if (values.Length < 2)
                return (null as ScholarshipApplicationModel, null as string);

            return (values[0] as ScholarshipApplicationModel, values[1] as string);
        }

        public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo? culture)
        {
            throw new NotImplementedException();
        }
    }
}
