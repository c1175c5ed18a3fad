using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using IdentityModel.OidcClient.Browser;
using PriteTec.Core.Automation;
using PriteTec.Core.Clients;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace PriteTec.AppUnitTests
{
    /// <summary>
    /// Starts the app once, as MainActivity does: the platform services first, then <c>new App()</c>.
    /// The database lives in a temporary home folder (the app keeps it in MyDocuments), seeded as the head's
    /// SeedDatabase backdoor does, and the device is offline, so the sign-in lands on the offline main page.
    /// Tests that navigate share this one app (MessagingCenter routes to it), so they run in one collection.
    /// </summary>
    public sealed class AppFixture
    {
        public AppFixture()
        {
            var home = Path.Combine(Path.GetTempPath(), "pritetec-app-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            // Set before anything opens the database, so each run gets its own home folder and
            // database.
            Environment.SetEnvironmentVariable("HOME", home);
            SeedDatabase();
            // Set before App is built, so the sign-in takes the offline path.
            Connectivity.NetworkAccess = NetworkAccess.None;

            // Registered before new App(), as the head does, because the app resolves them while
            // it starts.
            App.RegisterInstance<IBrowser>(new TestBrowser());
            App.RegisterInstance<IPackageService>(new TestPackageService());
            App.RegisterInstance<IImageProcessingService>(new TestImageProcessingService());
            App.RegisterInstance<IFileService>(new TestFileService());
            App.RegisterInstance<IDistributionPlatformService>(new TestDistributionPlatformService());

            App = new App();
            // WaitFor gives up after ten seconds without failing, so StartPage may still be the
            // login page. The first test asserts its type.
            WaitFor(() => !(App.MainPage is Pages.LoginPage));
            StartPage = App.MainPage;

            // Noon, whatever the hour of the run: today's scheduled work (08:00-17:00) is under way.
            App.LocateInstance<IDateTimeProviderService>().Now = DateTime.Today.AddHours(12);

            // The days a sign-in's sync would have stored: the last forty, on the seafarer's schedule.
            var today = App.LocateInstance<IDateTimeProviderService>().DateNow;
            // Day 0 is today, back to day 39.
            App.LocateInstance<ITimelineService>().SetTimelines(Enumerable.Range(0, 40).Select(day => Timeline.Create(today.AddDays(-day), validationStatus: ValidationStatus.NotSignedOff)).ToList());
        }

        public Page StartPage { get; }

        public App App { get; }

        public static void WaitFor(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            // Polls every 20 ms. On timeout it returns quietly and leaves failing to the caller's
            // assertion.
            while (!condition() && clock.Elapsed < TimeSpan.FromSeconds(10))
                Thread.Sleep(20);
        }

        private static void SeedDatabase()
        {
            var mocker = new DbObjectsMocker();
            var db = new DatabaseClient().Get();
            // InsertOrReplace goes by primary key, so seeding the same rows again replaces them
            // instead of failing.
            db.InsertOrReplace(mocker.MockCurrentCrew());
            db.InsertOrReplace(mocker.MockCrewSchedules());
            db.InsertOrReplace(mocker.MockAppPackageStatus());
            db.InsertOrReplace(mocker.MockLoggingMode());
            db.InsertOrReplace(mocker.MockHourInterval());
            db.InsertOrReplace(mocker.MockCanNotify());
            db.InsertOrReplace(mocker.MockLastSyncOn());
            db.InsertOrReplace(mocker.MockAppInfo());
            db.InsertOrReplace(mocker.MockRegimes());
            db.InsertOrReplace(mocker.MockTimelineSegments());
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
