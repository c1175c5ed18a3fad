/*
 * Shows the sync-overdue alert. If the user chooses Go Online, it opens the Login page when
 * connected or explains that no internet is available. It returns true on every path.
 */
using System.Threading.Tasks;

namespace PriteTec.Core.Services.UserPrompts.Notifiers
{
    public class SyncOverdueNotifier : ISyncOverdueNotifier
    {
        private readonly IMessagingService _messagingService;
        private readonly IRealtimeService _realtimeService;

        public SyncOverdueNotifier(IMessagingService messagingService, IRealtimeService realtimeService)
        {
            _messagingService = messagingService;
            _realtimeService = realtimeService;
        }

        public async Task<bool> Notify()
        {
            bool userConfirmed = await _messagingService.DisplayAlert("Data Sync Overdue", "Please go online to sync your data.", "Go Online", "Remind Me Later");
            // Declining returns true as well, so the result never tells the caller whether the
            // user agreed.
            if (!userConfirmed)
            {
                return true;
            }

            if (_realtimeService.HasInternetConnection)
            {
                _messagingService.NavigateToPage(this, "Login");
            }
            else
            {
                await _messagingService.DisplayAlert("No Internet Connection", "Please connect your device to the internet to enable online login.", "Close");
            }

            return true;
        }
    }
}
