using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriteTec.Converters
{
    /// <summary>
    /// Turns a list item's colour name (an application colour resource) into its colour; the item itself gets the list's background.
    /// </summary>
    public class ListItemTemplateColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A Color passes through unchanged.
            if (value is Color color)
                return color;

            // An unknown name, or a resource that is not a Color, gives Black.
            if (value is string name)
                return Application.Current.Resources.TryGetValue(name, out var resource) && resource is Color named ? named : Color.Black;

            // Null or any other value type gets the White background.
            return Application.Current.Resources["White"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
