/*
 * Reads a value stored under the given key in the running application's resource dictionary and
 * unboxes it as a colour or a font size.
 */
using Xamarin.Forms;

namespace PriteTec.Resources
{
    public class ResourcesManager
    {
        public static Color GetColorValue(string key)
        {
            Application.Current.Resources.TryGetValue(key, out var color);
            return (Color) color;
        }
        public static double GetFontSizeValue(string key)
        {
            Application.Current.Resources.TryGetValue(key, out var fontSize);
            return (double)fontSize;
        }
    }
}
