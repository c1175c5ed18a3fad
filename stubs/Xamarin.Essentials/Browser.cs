// Stand-in for Xamarin.Essentials' Browser and Launcher: print what the OS would open.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode { SystemPreferred }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine($"Browser ({launchMode}): open {uri}");
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        // Only a browser is installed: web addresses can be opened, other schemes (e.g. market://) cannot.
        public static Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);

        public static async Task<bool> TryOpenAsync(Uri uri)
        {
            if (!await CanOpenAsync(uri)) return false;
            Console.WriteLine($"Launcher: open {uri}");
            return true;
        }
    }
}
