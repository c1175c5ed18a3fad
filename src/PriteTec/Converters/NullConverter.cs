using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriteTec.Converters
{
    /// <summary>
    /// With the parameter "checkifnotnull": true when the value is set (a string not empty); otherwise true when it is not.
    /// </summary>
    public class NullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty string counts as unset. A string of spaces counts as set.
            var isSet = value != null && !(value is string text && text.Length == 0);
            // The parameter must match exactly and is case-sensitive. Any other parameter, or
            // none, inverts the result.
            return "checkifnotnull".Equals(parameter) ? isSet : !isSet;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
