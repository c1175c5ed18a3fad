using System;
using System.Globalization;
using PriteTec.Core.Helpers;
using Xamarin.Forms;

namespace PriteTec.Converters
{
    /// <summary>
    /// Shows a date as the app writes dates in full (day, month and year).
    /// </summary>
    public class DateConverter : IValueConverter
    {
        /// <summary>
        /// Values that are not a DateTime are shown as their string. Null stays null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is DateTime date ? date.DisplayFullDayMonthYear() : value?.ToString();

        /// <summary>
        /// One-way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
