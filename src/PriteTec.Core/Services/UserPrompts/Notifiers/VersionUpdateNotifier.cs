/*
 * Shows the update dialog that matches the severity the caller sets beforehand, and opens the app
 * store when the update is required or the user agrees.
 */
using PriteTec.Api.Mobile.Client.Contracts;
using System;
using System.Threading.Tasks;

namespace PriteTec.Core.Services.UserPrompts.Notifiers
{
    public class VersionUpdateNotifier : IVersionUpdateNotifier
    {
        private readonly IMessagingService _messagingService;
        private readonly IDistributionPlatformService _distributionPlatformService;

        private Severity _versionUpdateSeverity;
        public Severity VersionUpdateSeverity
        { 
            get { return _versionUpdateSeverity; }
            set { _versionUpdateSeverity = value; }
        }

        public VersionUpdateNotifier(IMessagingService messagingService, IDistributionPlatformService distributionPlatformService)
        {
            _messagingService = messagingService;
            _distributionPlatformService = distributionPlatformService;
        }

        public async Task<bool> Notify()
        {

            // A critical update offers only Install, always opens the store and returns false.
            // VersionUpdateHandler takes false as not notified, so the prompt date stays unsaved.
            if (VersionUpdateSeverity == Severity.Critical)
            {       
                await _messagingService.DisplayAlert("Critical Version Update", "There is a critical update to DALDELOR Watchkeeper 4. Please install the latest version before proceeding.", "Install");
                _distributionPlatformService.LaunchToStore();
                return false;
            }

            var userConfirmed = await _messagingService.DisplayAlert("New Version Available", "Please update DALDELOR Watchkeeper 4 to ensure you have the latest version available.", "Update", "Not Now");
            if (userConfirmed)
            {
                _distributionPlatformService.LaunchToStore();
            }
            // True covers both Update and Not Now, so an optional prompt counts as shown either
            // way.
            return true;
        }
    }
}
