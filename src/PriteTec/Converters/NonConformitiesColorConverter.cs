using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace PriteTec.Converters
{
    /// <summary>
    /// Red where there are non-conformities (a true flag, a count or a list that is not empty), green where there are none.
    /// </summary>
    public class NonConformitiesColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Application.Current.Resources[HasNonConformities(value) ? "Red" : "Green"];

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

        /// <summary>
        /// Shared with NonConformitiesIconConverter so that colour and icon always agree.
        /// </summary>
        internal static bool HasNonConformities(object value)
        {
            switch (value)
            {
                case bool flag:
                    return flag;
                // Only int counts. A long or another numeric type falls to the default and counts
                // as none.
                case int count:
                    return count > 0;
                // Any ICollection, such as a List, counts by its Count. Other enumerables count as
                // none.
                case ICollection items:
                    return items.Count > 0;
                default:
                    return false;
            }
        }
    }
}
