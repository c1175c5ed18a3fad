using Xamarin.Forms;

namespace PriteTec.Controls
{
    /// <summary>
    /// A label whose text the platform can justify.
    /// </summary>
    public class ExtendedLabel : Label
    {
        /// <summary>
        /// Off by default. The label itself only stores this flag for the platform.
        /// </summary>
        public static readonly BindableProperty JustifyTextProperty =
            BindableProperty.Create(nameof(JustifyText), typeof(bool), typeof(ExtendedLabel), false);

        public bool JustifyText
        {
            get => (bool)GetValue(JustifyTextProperty);
            set => SetValue(JustifyTextProperty, value);
        }
    }
}
