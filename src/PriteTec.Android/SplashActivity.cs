/*
 * A launcher activity with a splash theme that starts MainActivity as soon as it resumes and
 * ignores the back button.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace PriteTec.Droid
{
    /// <summary>
    /// NoHistory drops this activity from the back stack once MainActivity starts, so back cannot
    /// return to the splash.
    /// </summary>
    [Activity(Theme = "@style/MainTheme.Splash",
              MainLauncher = true,
              NoHistory =true,
              ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize,
              Icon = "@mipmap/icon",
              ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SplashActivity : FormsAppCompatActivity
    {
        protected override void OnResume()
        {
            base.OnResume();
            // This runs on every resume, and Application.Context is the context used to start the
            // next activity.
            StartActivity(new Intent(Android.App.Application.Context, typeof(MainActivity)));
        }
        /// <summary>
        /// The empty override swallows back presses while the splash is showing.
        /// </summary>
        public override void OnBackPressed() 
        { 
            //Disable going back to the MainActivity
        }
    }
}
