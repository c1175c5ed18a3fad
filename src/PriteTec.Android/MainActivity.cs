/*
 * Hosts the Xamarin.Forms app in a single portrait Android activity. OnCreate initializes Forms
 * and registers Android implementations of the shared service interfaces with App, so they are in
 * place before the App instance is created and loaded. The file-permission request code is shared
 * between FileService and OnRequestPermissionsResult. That result either signals the PDF viewer
 * launch through MessagingCenter or shows a denial alert. Exported methods give UI tests entry
 * points to bring the activity forward, reset the page, toggle Wi-Fi, and seed the local database
 * and secure storage.
 */
using System;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using IdentityModel.OidcClient.Browser;
using Java.Interop;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Color = Android.Graphics.Color;
using Path = System.IO.Path;

using PriteTec.Core;
using PriteTec.Core.Automation;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Services;
using PriteTec.Droid.Services;
using PriteTec.Pages;

namespace PriteTec.Droid
{
    /// <summary>
    /// The listed configuration changes are handled by the running activity instead of causing
    /// Android to recreate it.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@mipmap/icon", Theme = "@style/MainTheme",
         ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Passed to FileService and matched again in OnRequestPermissionsResult, so both sides
        /// must keep the same value.
        /// </summary>
        const int requestFilePermissionId = 12;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Forms.Init(this, savedInstanceState);

            // Register platform-specific services
            App.RegisterInstance<IBrowser>(new AuthSessionBrowser(this));
            App.RegisterInstance<IPackageService>(new PackageService(this));
            App.RegisterInstance<IImageProcessingService>(new ImageProcessingService(this));
            App.RegisterInstance<IFileService>(new FileService(this, requestFilePermissionId));
            App.RegisterInstance<IDistributionPlatformService>(new PlayStoreService(this));

            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(false);
            // Runs after every registration above and after the image renderer init.
            LoadApplication(new App());
            SetStatusBarColor(Color.Rgb(39, 56, 73));
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Results carrying any other request code fall through without action.
            if (requestCode == requestFilePermissionId)
            {
                // Only the first entry is checked. An empty array, as when a request is
                // interrupted, counts as denied and reaches the alert.
                if ((grantResults.Length > 0) && (grantResults[0] == Permission.Granted))
                {
                    // The payload is null. Listeners must subscribe with sender type object and
                    // argument type string under this message key. The return skips the alert.
                    MessagingCenter.Send<object, string>(this, Navigation.LaunchPDFViewer, null);
                    return;
                }

                var messagingService = App.LocateInstance<IMessagingService>();
                messagingService.DisplayAlert(Labels.Warning.LaunchPDFViewerDenied.Title, Labels.Warning.LaunchPDFViewerDenied.Message, Labels.Warning.LaunchPDFViewerDenied.Close);
            }
        }

        #region Test backdoor methods

        /// <summary>
        /// Export exposes the method to Java under this name. On success it echoes backdoorId;
        /// failures come back as a message string instead of being thrown.
        /// </summary>
        [Export("CloseBrowserLogin")]
        public string CloseBrowserLogin(string backdoorId)
        {
            try
            {
                var mainActivityIntent =
                    new Android.Content.Intent(this, typeof(MainActivity));
                // ReorderToFront moves an existing MainActivity instance to the top instead of
                // stacking a new one.
                mainActivityIntent.AddFlags(Android.Content.ActivityFlags.ReorderToFront);
                StartActivity(mainActivityIntent);

                return backdoorId;
            }
            catch (Exception exception)
            {
                return $"{exception.Message}. StackTrace: {exception.StackTrace}";
            }
        }

        [Export("NavigateToDefaultPage")]
        public string NavigateToDefaultPage(string backdoorId)
        {
            try
            {
                // Replaces the current root page, discarding whatever navigation stack was shown.
                global::Xamarin.Forms.Application.Current.MainPage = new GetStartedPage();

                return backdoorId;
            }
            catch (Exception exception)
            {
                return exception.Message + ". StackTrace: " + exception.StackTrace;
            }
        }

        [Export("ChangeWifiState")]
        [Obsolete]
        public void ChangeWifiState(bool state)
        {
            var context = Android.App.Application.Context;

            var wifiManager = (Android.Net.Wifi.WifiManager)context.GetSystemService(Service.WifiService);
            // Unlike the other exported methods, this returns nothing and lets exceptions escape
            // to the caller.
            wifiManager.SetWifiEnabled(state);
        }

        [Export(nameof(SeedDatabase))]
        public string SeedDatabase(string backdoorId)
        {
            try
            {
                // Mock all tables
                var dbObjectsMocker = new DbObjectsMocker();
                // With the second argument true, sqlite-net stores DateTime values as ticks.
                var dbFilePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "pritetecdb.sqlite");

                using (var db = new SQLiteConnectionWithLock(new SQLiteConnectionString(dbFilePath, true)))
                {
                    // InsertOrReplace overwrites rows with the same primary key, so seeding twice
                    // does not duplicate them.
                    db.InsertOrReplace(dbObjectsMocker.MockCurrentCrew());
                    db.InsertOrReplace(dbObjectsMocker.MockCrewSchedules());
                    db.InsertOrReplace(dbObjectsMocker.MockAppPackageStatus());
                    db.InsertOrReplace(dbObjectsMocker.MockLoggingMode());
                    db.InsertOrReplace(dbObjectsMocker.MockHourInterval());
                    db.InsertOrReplace(dbObjectsMocker.MockCanNotify());
                    db.InsertOrReplace(dbObjectsMocker.MockLastSyncOn());
                    db.InsertOrReplace(dbObjectsMocker.MockAppInfo());
                    db.InsertOrReplace(dbObjectsMocker.MockRegimes());
                    db.InsertOrReplace(dbObjectsMocker.MockTimelineSegments());

                    // Save secure storage
                    SecureStorage.SetAsync("123_AccessToken", "test").Wait();
                    SecureStorage.SetAsync("123_IdentityToken", "test").Wait();
                    SecureStorage.SetAsync("123_RefreshToken", "test").Wait();
                    // The expiration is the current UTC time, formatted by ToString using the
                    // current culture.
                    SecureStorage.SetAsync("123_AccessTokenExpiration", DateTime.UtcNow.ToString()).Wait();
                    SecureStorage.SetAsync("123_AuthenticationId", "test").Wait();
                }

                return backdoorId;
            }
            catch (Exception exception)
            {
                return exception.Message + ". StackTrace: " + exception.StackTrace;
            }
        }

        #endregion
    }
}
