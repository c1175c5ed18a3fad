// The host's part of starting the app, as the Android home screen does it: install the APK (PriteTec.Android and
// the package files beside it, or in the folder given as the first argument) on the Android stand-in, send the launcher
// intent to its MainLauncher activity, then print each page the app shows until the main page (or What's New after an
// update) is up (Enter, or 3 minutes, closes earlier).
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using Xamarin.Forms;

var android = Android.App.Application.Install(Assembly.Load("PriteTec.Android"), args.FirstOrDefault());
android.StartActivity(new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher));

var enter = Console.IsInputRedirected ? Task.Delay(-1) : Task.Run(Console.ReadLine);
string shown = null;
for (var until = DateTime.UtcNow.AddMinutes(3); DateTime.UtcNow < until && !enter.IsCompleted; await Task.Delay(200))
{
    var page = Describe(Application.Current?.MainPage);
    if (page == shown) continue;
    Console.WriteLine($"[launcher] page shown: {shown = page}");
    if (page.EndsWith("TodayPage") || page.EndsWith("GetStartedPage") || page.EndsWith("WhatIsNewPage")) return 0;
}
return 1;

static string Describe(Page page) => page?.Navigation.ModalStack.LastOrDefault() is Page modal && modal != page ? Describe(modal) : page switch
{
    null => "(none)",
    MasterDetailPage md => $"{md.GetType().Name} > {Describe(md.Detail)}",
    NavigationPage nav => Describe(nav.CurrentPage),
    _ => page.GetType().Name,
};
