/*
 * Overrides the master-detail page renderer to center the toolbar title horizontally after every
 * layout pass.
 */
using Android.Content;
using AndroidX.AppCompat.Widget;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.MasterDetailPage), typeof(PriteTec.Droid.Renderers.ExtendedMasterDetailPageRenderer))]

namespace PriteTec.Droid.Renderers
{
    public class ExtendedMasterDetailPageRenderer : MasterDetailPageRenderer
    {
        public ExtendedMasterDetailPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            // The toolbar is found by resource id in this renderer's view tree; if it is absent,
            // layout proceeds unchanged.
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            if (toolbar != null)
            {
                for (int i = 0; i < toolbar.ChildCount; i++)
                {
                    // Every TextView child of the toolbar gets centered, not just the first.
                    if (toolbar.GetChildAt(i) is Android.Widget.TextView)
                    {
                        var title = toolbar.GetChildAt(i) as Android.Widget.TextView;
                        // The halves use integer division before becoming float. For example, a
                        // toolbar 1080 wide and a title 401 wide give 540 - 200 = 340 for the
                        // title's X.
                        float parentCenter = toolbar.MeasuredWidth / 2;
                        float titleCenter = title.MeasuredWidth / 2;
                        title.SetX(parentCenter - titleCenter);
                    }
                }
            }

        }
    }
}
