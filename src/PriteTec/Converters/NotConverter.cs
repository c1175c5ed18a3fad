/*
 * Negates booleans in both directions. Null, false or any value that is not a boolean becomes
 * true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriteTec.Converters
{
    public class NotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }
}
