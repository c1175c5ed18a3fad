using System;
using System.Globalization;
using PriteTec.Core.Models.Enums;
using Xamarin.Forms;

namespace PriteTec.Converters
{
    /// <summary>
    /// Colours an hour by its work type: with the parameter "Background" the hour's fill, otherwise its text.
    /// </summary>
    public class WorkTypeColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Equals on the enum value means null or any other type counts as not work, without
            // throwing.
            var isWork = WorkType.Work.Equals(value);
            // The comparison is case-sensitive. Work is Orange in both modes; only non-work
            // differs.
            if ("Background".Equals(parameter))
                return Application.Current.Resources[isWork ? "Orange" : "DarkBlue"];

            return Application.Current.Resources[isWork ? "Orange" : "Black"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
