using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriteTec.Converters
{
    /// <summary>
    /// A warning icon (FontAwesome) where there are non-conformities, a check mark where there are none.
    /// </summary>
    public class NonConformitiesIconConverter : IValueConverter
    {
        /// <summary>
        /// Same rule as the colour converter. The two glyph codes render only with a FontAwesome
        /// font on the target.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => NonConformitiesColorConverter.HasNonConformities(value) ? "\uf071" : "\uf00c";

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
