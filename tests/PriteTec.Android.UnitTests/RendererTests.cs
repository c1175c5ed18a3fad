/*
 * Hosts an ExtendedButton in an activity and checks that its renderer maps HorizontalTextAlignment
 * onto the native gravity, both when created and after a later change.
 */
using PriteTec.Controls;
using PriteTec.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using GravityFlags = Android.Views.GravityFlags;

namespace PriteTec.Droid.UnitTests
{
    public class RendererTests
    {
        /// <summary>
        /// Exists only to make the protected LoadApplication callable from the test.
        /// </summary>
        class HostActivity : FormsAppCompatActivity
        {
            public void Host(Application application) => LoadApplication(application);
        }

        [Fact]
        public void AShownExtendedButtonGetsItsRendererWhichFollowsItsTextAlignment()
        {
            Apk.Install(null);
            var running = Application.Current;
            var button = new ExtendedButton { HorizontalTextAlignment = TextAlignment.End };
            try
            {
                new HostActivity().Host(new Application { MainPage = new ContentPage { Content = button } });
            }
            finally
            {
                // Loading an application replaces Application.Current. The installed one is put
                // back even if hosting throws.
                Application.Current = running;
            }
            var renderer = Assert.IsType<ExtendedButtonRenderer>(Platform.GetRenderer(button));
            // End maps to Right.
            Assert.Equal(GravityFlags.Right, renderer.Control.Gravity);

            // Changing the property on the live button must update the existing renderer's
            // gravity, with no new render.
            button.HorizontalTextAlignment = TextAlignment.Center;
            Assert.Equal(GravityFlags.CenterHorizontal, renderer.Control.Gravity);
        }
    }
}
