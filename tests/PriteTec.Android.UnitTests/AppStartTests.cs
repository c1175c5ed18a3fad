/*
 * Launches the app once through a launcher intent against a locally hosted server, then checks
 * what it shows and what its exported backdoor methods do. LaunchedApp starts the server, installs
 * a package whose config points every URL at that server, starts the launcher activity, and polls
 * until the visible page settles. AppStartTests shares that one fixture through IClassFixture, so
 * both tests run against the same app and database. The second test replaces the main page, so the
 * first test checks the pages captured during startup rather than the current ones.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using Java.Interop;
using Microsoft.AspNetCore.Builder;
using PriteTec.Core.Repositories.DataObjects;
using PriteTec.Core.Services;
using PriteTec.Pages;
using SQLite;
using Xamarin.Forms;
using Xunit;
using Activity = Android.App.Activity;
using AndroidApp = Android.App.Application;

namespace PriteTec.Droid.UnitTests
{
    // The app started once, as the launcher starts it, against the stand-in server hosted here on a free port
    // (one app per process, as on Android: a second one would share MessagingCenter and the sign-in messenger).
    public class LaunchedApp : IAsyncLifetime
    {
        WebApplication _server;

        public AndroidApp Android { get; private set; }
        public Page MainPage { get; private set; }
        public Page Shown { get; private set; }

        public async Task InitializeAsync()
        {
            // Port 0 asks for any free port. The address written into the config is read from
            // _server.Urls after StartAsync, so the server must start before the install.
            _server = PriteTec.Server.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await _server.StartAsync();
            Android = Apk.Install(Apk.Config(_server.Urls.First()));
            // The main action with the launcher category, as when the app icon is tapped.
            Android.StartActivity(new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher));
            // Until the main page (Today, or Get Started on a first install) is up, or a minute has passed.
            for (var i = 0; i < 600 && !(Visible(Application.Current.MainPage) is TodayPage || Visible(Application.Current.MainPage) is GetStartedPage); i++)
                await Task.Delay(100);
            // The loop ends without failing when the minute runs out. Whatever is up by then is
            // captured, and the test's message reports Shown.
            MainPage = Application.Current.MainPage;
            Shown = Visible(MainPage);
        }

        public async Task DisposeAsync() => await _server.DisposeAsync();

        /// <summary>
        /// Follows the top modal first, then a master-detail's Detail, then a navigation page's
        /// current page. For example, a MasterDetailPage whose Detail is a NavigationPage showing
        /// TodayPage, with no modals, resolves to TodayPage. A null page resolves to null.
        /// </summary>
        static Page Visible(Page page) => page?.Navigation.ModalStack.LastOrDefault() is Page modal ? Visible(modal) : page switch
        {
            MasterDetailPage md => Visible(md.Detail),
            NavigationPage nav => Visible(nav.CurrentPage),
            _ => page,
        };
    }

    public class AppStartTests : IClassFixture<LaunchedApp>
    {
        readonly LaunchedApp _app;

        public AppStartTests(LaunchedApp app) { _app = app; }

        [Fact]
        public void LaunchSignsInThroughTheBrowserAndShowsTheMainPage()
        {
            // Either a first install's Get Started page, or the master-detail main page showing
            // Today.
            Assert.True(_app.Shown is GetStartedPage || (_app.MainPage is MasterDetailPage && _app.Shown is TodayPage), $"shown: {_app.Shown}");
            Assert.IsType<MainActivity>(_app.Android.TopActivity);
            Assert.True(App.LocateInstance<ISeafarerService>().AccountExists);
        }

        [Fact]
        public void BackdoorsSeedTheDatabaseAndShowTheDefaultPage()
        {
            var activity = _app.Android.TopActivity;
            var before = Application.Current.MainPage;

            // Each backdoor is expected to return the id it was given.
            Assert.Equal("seed", Backdoor(activity, "SeedDatabase", "seed"));
            Assert.Equal("default", Backdoor(activity, "NavigateToDefaultPage", "default"));

            Assert.IsType<GetStartedPage>(Application.Current.MainPage);
            // NotSame shows that a new page was set, even if a GetStartedPage was already the main
            // page.
            Assert.NotSame(before, Application.Current.MainPage);
            // Opens the app's database file directly, so the check reads what the seed stored
            // under the key "Seafarer".
            var dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "pritetecdb.sqlite");
            using (var db = new SQLiteConnection(dbPath))
                Assert.Contains("joe.bloggs", db.Find<SeafarerDataObject>("Seafarer").Value);
        }

        /// <summary>
        /// Finds the method by the Name in its ExportAttribute and invokes it with the id as its
        /// only argument. Single throws if no method, or more than one, carries that name.
        /// </summary>
        static object Backdoor(Activity activity, string name, string backdoorId) => activity.GetType().GetMethods()
            .Single(m => m.GetCustomAttribute<ExportAttribute>()?.Name == name).Invoke(activity, new object[] { backdoorId });
    }
}
