using System;
using System.Globalization;
using PriteTec.Core.Models.Enums;
using Xamarin.Forms;

namespace PriteTec.Converters
{
    /// <summary>
    /// Colours a day by its selection: the selected day stands out, a day that can't be chosen is greyed.
    /// </summary>
    public class DayColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value other than Selected or Selectable, including null, gets Gray200. The three
            // keys must exist in the application resources, since the indexer throws when a key is
            // missing.
            switch (value)
            {
                case DayOfMonthSelection.Selected:
                    return Application.Current.Resources["Orange"];
                case DayOfMonthSelection.Selectable:
                    return Application.Current.Resources["Black"];
                default:
                    return Application.Current.Resources["Gray200"];
            }
        }

        /// <summary>
        /// One-way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
