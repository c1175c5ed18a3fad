/*
 * A one-way converter: a TimeSpan is formatted by the DisplayHourMinute helper, any other value
 * shows as its ToString text and null stays null. Converting back throws.
 */
using System;
using System.Globalization;
using PriteTec.Core.Helpers;
using Xamarin.Forms;

namespace PriteTec.Converters
{
    /// <summary>
    /// Shows a time of day as HH:mm.
    /// </summary>
    public class TimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is TimeSpan time ? time.DisplayHourMinute() : value?.ToString();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
