/*
 * Registers a ScrollView renderer for BindableScrollView that calls the control's own Render
 * method whenever the renderer is attached to it.
 */
using PriteTec.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(BindableScrollView), typeof(PriteTec.Droid.Renderers.BindableScrollViewRenderer))]

namespace PriteTec.Droid.Renderers
{
    public class BindableScrollViewRenderer : ScrollViewRenderer
    {
        public BindableScrollViewRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            // Nothing runs when NewElement is null (the renderer is being detached) or is not a
            // BindableScrollView.
            if (e.NewElement is BindableScrollView bindableScrollView)
            {
                bindableScrollView.Render();
            }
        }
    }
}
