using Android.App;
using Android.Content;
using PriteTec.Core.Services;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace PriteTec.Droid.Services
{
    public class PlayStoreService : DistributionPlatformService
    {
        private readonly Activity _activity;

        public PlayStoreService(Activity activity)
        {
            this._activity = activity;
        }

        public override void LaunchToStore()
        {
            // The caller returns immediately while the launch runs on the thread pool.
            Task.Run(async () => await LaunchToPlayStore());
        }

        private async Task LaunchToPlayStore()
        {
            var appId = _activity.PackageName;
            var playStoreUrl = new System.Uri($"market://details?id={appId}");
            var webUrl = new System.Uri($"https://play.google.com/store/apps/details?id={appId}");

            var uri = await Launcher.CanOpenAsync(playStoreUrl) ? playStoreUrl : webUrl;
            await Launcher.TryOpenAsync(uri);
        }
    }
}
