/*
 * Turns on inter-word justification for the native TextView of an ExtendedLabel whose JustifyText
 * is true when the renderer is attached.
 */
using Android.Content;
using PriteTec.Controls;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ExtendedLabel), typeof(PriteTec.Droid.Renderers.ExtendedLabelRenderer))]

namespace PriteTec.Droid.Renderers
{
    public class ExtendedLabelRenderer : LabelRenderer
    {
        public ExtendedLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);

            // This check runs only on element change; JustifyText is not watched afterwards, so a
            // later change to it is not applied.
            if (Control != null && Element is ExtendedLabel extendedLabel && extendedLabel.JustifyText)
            {
                Control.JustificationMode = Android.Text.JustificationMode.InterWord;
            }
        }
    }
}
