// Stand-in for the AndroidX libraries (AppCompat, Browser Custom Tabs, Core FileProvider) and Google Material
// (TabLayout), as the app calls them. Custom Tabs' LaunchUrl plays the browser: it requests the URL, follows the
// server's redirects, and hands a redirect to a non-web scheme (the app's sign-in callback) to the activity
// that filters it, with an ActionView intent.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity { }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
    }

    public class AppCompatButton : Android.Widget.TextView
    {
        public AppCompatButton(Context context) : base(context) { }
    }
}

namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (!Application.Current.Manifest.Authorities.Contains(authority))
                throw new Java.Lang.IllegalArgumentException($"Couldn't find meta-data for provider with authority {authority}");
            // The real FileProvider builds the path from the matching entry in its XML paths
            // configuration. This stub puts only the escaped file name after the authority, so any
            // folders above the file are dropped.
            return Android.Net.Uri.Parse($"content://{authority}/{Uri.EscapeDataString(file.Name)}");
        }
    }
}

namespace AndroidX.Browser.CustomTabs
{
    public class CustomTabsSession { }

    public class CustomTabsActivityManager
    {
        public CustomTabsActivityManager(Activity activity) { }
        public CustomTabsSession Session { get; } = new CustomTabsSession();
    }

    public class CustomTabsIntent
    {
        static readonly CookieContainer Cookies = new CookieContainer();

        CustomTabsIntent() { }

        public Intent Intent { get; } = new Intent(Intent.ActionView);

        public void LaunchUrl(Context context, Android.Net.Uri url) => Task.Run(() => Browse(context, url.ToString()));

        static async Task Browse(Context context, string url)
        {
            try
            {
                using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = Cookies }))
                    for (var hops = 0; hops < 20; hops++)
                    {
                        Console.WriteLine($"[browser] {url}");
                        using (var response = await http.GetAsync(url))
                        {
                            var location = response.Headers.Location;
                            if (location == null)
                            {
                                Console.WriteLine($"[browser] shows {(int)response.StatusCode} {response.ReasonPhrase}");
                                return;
                            }
                            var next = location.IsAbsoluteUri ? location : new Uri(new Uri(url), location);
                            if (next.Scheme != Uri.UriSchemeHttp && next.Scheme != Uri.UriSchemeHttps)
                            {
                                var link = location.IsAbsoluteUri ? location.OriginalString : next.AbsoluteUri;
                                Console.WriteLine($"[browser] hands {next.Scheme}://{next.Host} to the app");
                                context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(link))
                                    .AddCategory(Intent.CategoryBrowsable));
                                return;
                            }
                            url = next.AbsoluteUri;
                        }
                    }
                Console.WriteLine("[browser] too many redirects");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[browser] {url}: {ex.Message}");
            }
        }

        public class Builder
        {
            public Builder(CustomTabsSession session) { }
            /// <summary>
            /// The toolbar color, the title setting and URL-bar hiding are ignored here, whereas a
            /// real Custom Tab applies them to the browser it opens.
            /// </summary>
            public Builder SetToolbarColor(int color) => this;
            public Builder SetShowTitle(bool showTitle) => this;
            public Builder EnableUrlBarHiding() => this;
            public CustomTabsIntent Build() => new CustomTabsIntent();
        }
    }
}

namespace Google.Android.Material.Tabs
{
    public class TabLayout : ViewGroup
    {
        public TabLayout(Context context) : base(context) { }
    }
}
