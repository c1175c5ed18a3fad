/*
 * Maps ExtendedButton's HorizontalTextAlignment onto the native button's Gravity. It does this
 * once when the element is attached and again whenever that property changes. The AlignmentHelper
 * extension converts the Forms alignment to a gravity flag.
 */
using Android.Content;
using Android.Widget;
using System.ComponentModel;
using PriteTec.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedButton), typeof(PriteTec.Droid.Renderers.ExtendedButtonRenderer))]

namespace PriteTec.Droid.Renderers
{
    public class ExtendedButtonRenderer : ButtonRenderer
    {
        public ExtendedButtonRenderer(Context context) : base(context)
        {
     
        }

        /// <summary>
        /// This hides the base Element with a typed cast and yields null if the element is not an
        /// ExtendedButton.
        /// </summary>
        public ExtendedButton Element
        {
            get
            {
                return base.Element as ExtendedButton;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            // On detach there is no element to read alignment from, so the method stops here.
            if (e.NewElement == null)
            {
                return;
            }

            SetTextAlignment();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == ExtendedButton.HorizontalTextAlignmentProperty.PropertyName)
            {
                SetTextAlignment();
            }
        }

        /// <summary>
        /// Assigning Gravity replaces the whole value, so only the single horizontal flag from the
        /// helper remains set afterwards.
        /// </summary>
        public void SetTextAlignment()
        {
            Control.Gravity = Element.HorizontalTextAlignment.ToHorizontalGravityFlags();
        }
    }

    public static class AlignmentHelper
    {
        public static Android.Views.GravityFlags ToHorizontalGravityFlags(this TextAlignment alignment)
        {
            // End maps to Right and Center maps to CenterHorizontal. Start, like any other value,
            // falls to Left.
            switch (alignment)
            {
                case TextAlignment.Center:
                    return Android.Views.GravityFlags.CenterHorizontal;
                case TextAlignment.End:
                    return Android.Views.GravityFlags.Right;
                default:
                    return Android.Views.GravityFlags.Left;
            }
        }
    }
}
