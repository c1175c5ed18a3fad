/*
 * Opens an OIDC sign-in URL in a Chrome custom tab and returns a task that completes when the
 * app's redirect URI comes back. Before launching, the browser subscribes a handler to the event
 * on the shared messenger reached through AuthSessionApplication.Messenger.
 * AuthSessionCallbackActivity is started by Android for the redirect and forwards its data string
 * through that messenger. The handler then unsubscribes itself, brings MainActivity forward and
 * completes the task with Success. Cancelling the token instead unsubscribes the handler and
 * completes the task with UserCancel.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.Browser.CustomTabs;
using IdentityModel.OidcClient.Browser;
using Android.Net;
using Android.Graphics;

namespace PriteTec.Droid
{
    public class AuthSessionBrowser : IBrowser
    {
        private readonly Activity _context;
        private CustomTabsActivityManager _customTabManager;

        public AuthSessionBrowser(Activity context)
        {
            _context = context;
        }

        public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken)
        {
            // This check runs before anything is subscribed or launched, so a bad StartUrl leaves
            // no handler attached.
            if (String.IsNullOrWhiteSpace(options.StartUrl))
            {
                throw new ArgumentException("Missing StartUrl", "options");
            }

            // Both completion paths use TrySetResult, so whichever fires second (redirect or
            // cancellation) is ignored.
            var source = new TaskCompletionSource<BrowserResult>();

            _customTabManager = new CustomTabsActivityManager(_context);

             var builder = new CustomTabsIntent.Builder(_customTabManager.Session)
                .SetToolbarColor(Color.Argb(255,255,255,255))                
                .SetShowTitle(false)
                .EnableUrlBarHiding();                
                
            var customTabsIntent = builder.Build();
            // NoHistory keeps the custom tab out of the back stack once the user leaves it.
            customTabsIntent.Intent.AddFlags(ActivityFlags.NoHistory);           
            
            // The handler is assigned null first so the lambda can refer to itself when it
            // unsubscribes.
            AuthSessionMessenger.MessageReceivedEventHandler callback = null;
            callback = response =>
            {
                AuthSessionApplication.Messenger.AuthSessionMessageReceived -= callback;

                var intent = new Intent(_context, typeof(MainActivity));
                // ReorderToFront brings an existing MainActivity in the task to the front rather
                // than stacking a second one.
                intent.AddFlags(ActivityFlags.ReorderToFront);
                _context.StartActivity(intent);

                // Response is the full redirect URI string, which OidcClient then parses.
                source.TrySetResult(new BrowserResult { Response = response, ResultType = BrowserResultType.Success });
            };

            AuthSessionApplication.Messenger.AuthSessionMessageReceived += callback;
            // If the token is already cancelled, this callback runs immediately; a cancellation
            // after success changes nothing because the task is already complete.
            cancellationToken.Register(() =>
            {
                AuthSessionApplication.Messenger.AuthSessionMessageReceived -= callback;
                source.TrySetResult(new BrowserResult { ResultType = BrowserResultType.UserCancel });
            });

            // This will launch the browser/custom tab and suspend the current activity.
            customTabsIntent.LaunchUrl(_context, Android.Net.Uri.Parse(options.StartUrl));

            // This task will be completed by the callback once the redirect Url has been received.
            return source.Task;
        }
    }

    // Simple messenger to tell the AuthSessionBrowser that we have a redirect.
    public class AuthSessionMessenger
    {
        public delegate void MessageReceivedEventHandler(string message);

        public event MessageReceivedEventHandler AuthSessionMessageReceived;

        public void Send(string response)
        {
            // If no browser is subscribed, the message is simply dropped.
            AuthSessionMessageReceived?.Invoke(response);
        }
    }

    /// <summary>
    /// Android routes VIEW intents whose URI has the io.identitymodel.native scheme and the
    /// callback host to this activity.
    /// </summary>
    [Activity(Label = "CallbackInterceptorActivity")]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
        DataScheme = "io.identitymodel.native", // this needs to match the scheme for the custom Url for your app.
        DataHost = "callback")] 
    public class AuthSessionCallbackActivity : Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The activity closes itself without showing anything, and Send then runs the
            // browser's handler synchronously on this thread.
            this.Finish();            
            AuthSessionApplication.Messenger.Send(Intent.DataString);
        }
    }
}
