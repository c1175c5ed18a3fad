/*
 * Adds a bindable HorizontalTextAlignment to Button, defaulting to Center. The class itself only
 * stores the value and does no layout.
 */
using Xamarin.Forms;

namespace PriteTec.Controls
{
    /// <summary>
    /// A button whose text the platform aligns horizontally.
    /// </summary>
    public class ExtendedButton : Button
    {
        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(ExtendedButton), TextAlignment.Center);

        public TextAlignment HorizontalTextAlignment
        {
            get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
            set => SetValue(HorizontalTextAlignmentProperty, value);
        }
    }
}
