/*
 * Each test installs a fresh package folder, builds one platform service on a bare Activity and
 * checks one behaviour. The behaviours are the app name, a cancelled browser sign-in, the default
 * config, the storage permission on API 23, the store link and image compression. Parallel runs
 * are turned off for the whole assembly because these tests change process-wide state: the
 * installed app, Build.VERSION.SdkInt and Console.Out.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using IdentityModel.OidcClient.Browser;
using PriteTec.Core.Models.Enums;
using PriteTec.Droid.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PriteTec.Droid.UnitTests
{
    public class PlatformServicesTests
    {
        [Fact]
        public void AppNameIsTheManifestLabelResolvedFromItsStringResource()
        {
            Apk.Install(Apk.Config("http://127.0.0.1:1"));

            Assert.Equal("PriteTec", new PackageService(new Activity()).AppName);
        }

        [Fact]
        public async Task ACancelledSignInEndsTheBrowserWaitAsTheUsersCancel()
        {
            Apk.Install(null);
            using var cancel = new CancellationTokenSource();
            // Not awaited, so the browser is still waiting when the token is cancelled below.
            var result = new AuthSessionBrowser(new Activity()).InvokeAsync(new BrowserOptions("http://127.0.0.1:1/connect/authorize", "io.identitymodel.native://callback"), cancel.Token);

            cancel.Cancel();

            // If the wait has not ended within five seconds, WaitAsync throws a TimeoutException.
            // The test then fails instead of hanging.
            Assert.Equal(BrowserResultType.UserCancel, (await result.WaitAsync(TimeSpan.FromSeconds(5))).ResultType);
        }

        [Fact]
        public void WithoutConfigJsonTheDefaultConfigIsUsed()
        {
            Apk.Install(null);

            // With a null config no Assets/config.json is written, so Staging comes from the
            // default.
            Assert.Equal(AppEnvironment.Staging, new PackageService(new Activity()).AppEnvironment);
        }

        [Fact]
        public void OnApi23FileAccessAsksForTheStoragePermissions()
        {
            Apk.Install(null);
            var activity = new Activity();
            // Set to M (API 23) for this one call, and reset to R in finally even if the call
            // throws.
            Build.VERSION.SdkInt = BuildVersionCodes.M;
            try
            {
                new FileService(activity, 12).OpenFileInDefaultApp(Path.GetTempFileName());
            }
            finally
            {
                Build.VERSION.SdkInt = BuildVersionCodes.R;
            }

            // The permission counts as granted only after the service has asked for it.
            Assert.Equal(Permission.Granted, activity.CheckSelfPermission(Manifest.Permission.WriteExternalStorage));
        }

        [Fact]
        public async Task LaunchToStoreOpensTheAppsOwnStorePage()
        {
            Apk.Install(null);
            var activity = new Activity();
            var output = new StringWriter();
            var console = Console.Out;
            // Synchronized because the launcher line may be written from another thread while this
            // thread polls the text.
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                new PlayStoreService(activity).LaunchToStore();
                // Polls at most 50 times, 100 ms apart: about five seconds.
                for (var i = 0; i < 50 && !output.ToString().Contains("Launcher: open"); i++) await Task.Delay(100);
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains($"details?id={activity.PackageName}", output.ToString());
        }

        [Fact]
        public void CompressImageCompressesTheGivenImage()
        {
            var png = new MemoryStream();
            Bitmap.CreateBitmap(64, 48, Bitmap.Config.Argb8888).Compress(Bitmap.CompressFormat.Png, 100, png);

            var jpeg = new ImageProcessingService(null).CompressImage(png.ToArray());

            var image = BitmapFactory.DecodeByteArray(jpeg, 0, jpeg.Length);
            // 0xFF 0xD8 is the JPEG start-of-image marker, so the PNG input came back re-encoded
            // as JPEG.
            Assert.Equal((0xFF, 0xD8), (jpeg[0], jpeg[1]));
            Assert.Equal((64, 48), (image.Width, image.Height));
        }
    }
}
