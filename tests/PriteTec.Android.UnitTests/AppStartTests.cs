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
    // The app started as the launcher starts it, against the stand-in server hosted here on a free port.
    public class AppStartTests : IAsyncLifetime
    {
        WebApplication _server;

        public async Task InitializeAsync()
        {
            _server = PriteTec.Server.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await _server.StartAsync();
        }

        public async Task DisposeAsync() => await _server.DisposeAsync();

        [Fact]
        public async Task LaunchSignsInThroughTheBrowserAndShowsTheMainPage()
        {
            var android = Launch();

            var page = await Shown();

            Assert.True(page is GetStartedPage || (Application.Current.MainPage is MasterDetailPage && page is TodayPage), $"shown: {page}");
            Assert.IsType<MainActivity>(android.TopActivity);
            Assert.True(App.LocateInstance<ISeafarerService>().AccountExists);
        }

        [Fact]
        public async Task BackdoorsSeedTheDatabaseAndShowTheDefaultPage()
        {
            var android = Launch();
            await Shown();
            var activity = android.TopActivity;
            var before = Application.Current.MainPage;

            Assert.Equal("seed", Backdoor(activity, "SeedDatabase", "seed"));
            Assert.Equal("default", Backdoor(activity, "NavigateToDefaultPage", "default"));

            Assert.IsType<GetStartedPage>(Application.Current.MainPage);
            Assert.NotSame(before, Application.Current.MainPage);
            var dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "pritetecdb.sqlite");
            using (var db = new SQLiteConnection(dbPath))
                Assert.Contains("joe.bloggs", db.Find<SeafarerDataObject>("Seafarer").Value);
        }

        AndroidApp Launch()
        {
            var android = Apk.Install(Apk.Config(_server.Urls.First()));
            android.StartActivity(new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher));
            return android;
        }

        // The page on screen once the main page (Today, or Get Started on a first install) is up, or after a minute.
        static async Task<Page> Shown()
        {
            for (var i = 0; i < 600 && !(Visible(Application.Current?.MainPage) is TodayPage || Visible(Application.Current?.MainPage) is GetStartedPage); i++)
                await Task.Delay(100);
            return Visible(Application.Current?.MainPage);
        }

        static Page Visible(Page page) => page?.Navigation.ModalStack.LastOrDefault() is Page modal ? Visible(modal) : page switch
        {
            MasterDetailPage md => Visible(md.Detail),
            NavigationPage nav => Visible(nav.CurrentPage),
            _ => page,
        };

        static object Backdoor(Activity activity, string name, string backdoorId) => activity.GetType().GetMethods()
            .Single(m => m.GetCustomAttribute<ExportAttribute>()?.Name == name).Invoke(activity, new object[] { backdoorId });
    }
}
