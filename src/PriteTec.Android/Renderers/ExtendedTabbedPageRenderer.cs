/*
 * Makes the text of every tab title 10% narrower each time the tabbed page's view becomes visible.
 * It does this by finding the tab layout and walking into each tab's views.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Tabs;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.TabbedPage), typeof(PriteTec.Droid.Renderers.ExtendedTabbedPageRenderer))]

namespace PriteTec.Droid.Renderers
{
    public class ExtendedTabbedPageRenderer : TabbedPageRenderer
    {
        public ExtendedTabbedPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnVisibilityChanged(View changedView, [Android.Runtime.GeneratedEnum] ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);

            if (visibility == ViewStates.Visible)
            {
                var tabLayout = changedView.FindViewById<TabLayout>(Resource.Id.sliding_tabs);

                // The tab layout's first child is the strip holding one view per tab, and each tab
                // view is treated as a ViewGroup.
                var tabStrip = (ViewGroup)tabLayout.GetChildAt(0);

                CondenseTabTitles(tabStrip);
            }

        }
        private void CondenseTabTitles(ViewGroup tabStrip)
        {
            for (int i = 0; i < tabStrip.ChildCount; i++)
            {
                var tabView = (ViewGroup)tabStrip.GetChildAt(i);

                // Only direct TextView children of each tab are changed; deeper views are left as
                // they are.
                for (int j = 0; j < tabView.ChildCount; j++)
                {
                    var tabViewChild = tabView.GetChildAt(j);
                    if (tabViewChild is TextView)
                    {
                        var textView = tabViewChild as TextView;
                        // A TextScaleX of 0.9 draws glyphs at 90% of their normal width without
                        // changing the font size.
                        textView.TextScaleX = 0.9f;

                    }
                }
            }
        }
    }
}
