/*
 * Builds the account settings screen from seafarer, clock and realtime-sync services, exposing
 * lists of ListControlItem rows that the view binds to. Row lists are rebuilt on every property
 * read, so the view refreshes a section by raising a property change for it. The connection rows
 * also carry action callbacks for sync, manual sync, advanced settings and logout. The realtime
 * events are subscribed in the constructor and removed again in OnClosing.
 */
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PriteTec.Core.ViewModels
{
    /// <summary>
    /// Account Settings View Model.
    /// </summary>
    public class AccountSettingsViewModel : BaseViewModelContent, IClosePage
    {
        private readonly ISeafarerService _seafarerService;
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly IAppCenterReporterService _appCenterReporterService;
        /// <summary>
        /// Starts false and is only set to true by AdvancedSettingsAction; nothing resets it, so
        /// once shown, Manual Sync stays in place of Advanced Settings for the life of this
        /// instance.
        /// </summary>
        private bool _isAdvancedSettingsVisible = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountSettingsViewModel"/> class.
        /// </summary>
        public AccountSettingsViewModel(
            IRealtimeService realtimeService,
            IMessagingService messagingService,
            ISeafarerService seafarerService,
            IDateTimeProviderService dateTimeProviderService,
            IAppCenterReporterService appCenterReporterService) : base(realtimeService, messagingService)
        {
            _seafarerService = seafarerService;
            _dateTimeProviderService = dateTimeProviderService;
            _appCenterReporterService = appCenterReporterService;

            // Removing this instance's handler before adding it leaves exactly one subscription
            // per event; it sits alongside the base class's own handler on the same events.
            _realtimeService.ConnectionChanged -= RefreshConnectionStatusItems;
            _realtimeService.ConnectionChanged += RefreshConnectionStatusItems;
            _realtimeService.OutboundMessagesSent -= RefreshConnectionStatusItems;
            _realtimeService.OutboundMessagesSent += RefreshConnectionStatusItems;
        }

        /// <summary>
        /// Raising the change for ConnectionStatusItems makes the view read the getter again, which
        /// rebuilds the whole list from the current service state.
        /// </summary>
        private void RefreshConnectionStatusItems()
        {
            OnPropertyChanged(nameof(ConnectionStatusItems));
        }

        /// <summary>
        /// Gets the user details label.
        /// </summary>
        public string UserDetailsLabel => "User Details";

        /// <summary>
        /// Gets the user details items.
        /// </summary>
        public List<ListControlItem> UserDetailsItems
        {
            get
            {
                var email = _seafarerService.GetSeafarer().Email;
                // Keeps the first character, then the character just before '@' through the end.
                // For a 12-character value with '@' at index 5, Substring starts at index 4 with
                // length 12 - 5 + 1 = 8, keeping indices 4 to 11. An empty value, or one with '@'
                // at index 0 or missing, makes the indexer or Substring throw.
                email = $"{email[0]}***{email.Substring(email.IndexOf('@') - 1, email.Length - email.IndexOf('@') + 1)}";

                return new List<ListControlItem>
                {
                    ListControlItem.CreateLabel(_seafarerService.GetSeafarer().FullName),
                    ListControlItem.CreateLabel($"{_seafarerService.GetSeafarer().Username} ({email})"),
                };
            }
        }

        /// <summary>
        /// Gets the service details label.
        /// </summary>
        public string ServiceDetailsLabel => "Service Details";

        /// <summary>
        /// Gets the service details items.
        /// </summary>
        public List<ListControlItem> ServiceDetailsItems
        {
            get
            {
                var items = new List<ListControlItem>();

                // A null result means no work history is active on the provider's current date,
                // which selects the single "No Active Sea Service" row.
                var activeWorkHistory = _seafarerService.GetSeafarer().ActiveWorkHistory(_dateTimeProviderService.DateNow);
                if (activeWorkHistory != null)
                {
                    items.Add(ListControlItem.CreateLabel($"{activeWorkHistory.Rank}: {activeWorkHistory.PlaceOfWork}"));
                    // An end date at DateTime.MaxValue.Date or later is shown as "Indefinite"
                    // instead of being formatted.
                    items.Add(ListControlItem.CreateLabel($"Sea Service: {activeWorkHistory.ActiveFrom:dd/MMM/yy} - " + (activeWorkHistory.ActiveTo < DateTime.MaxValue.Date ? activeWorkHistory.ActiveTo.ToString("dd/MMM/yy") : "Indefinite")));
                }
                else
                {
                    items.Add(ListControlItem.CreateLabel("No Active Sea Service"));
                }

                return items;
            }
        }

        /// <summary>
        /// Gets the connection status label.
        /// </summary>
        public string ConnectionStatusLabel => "Connection Status";

        /// <summary>
        /// Gets the connection status items.
        /// </summary>
        public List<ListControlItem> ConnectionStatusItems
        {
            get
            {
                var items = new List<ListControlItem>();

                // These branches add exactly one status row: Online only when both connections are
                // up, the red row whenever internet is missing whatever the realtime state, and
                // the orange row only when internet is up but the realtime connection is down.
                if (_realtimeService.HasInternetConnection && _realtimeService.HasRealtimeConnection)
                    items.Add(ListControlItem.CreateLabel(null, "You are currently Online", "Black"));
                else if (!_realtimeService.HasInternetConnection)
                    items.Add(ListControlItem.CreateLabel(null, "No internet connection detected", "Red"));
                else if (!_realtimeService.HasRealtimeConnection)
                    items.Add(ListControlItem.CreateLabel(null, "Disconnected from sync server", "Orange"));

                // With 3 messages queued while 10 are being published, the row reads "Syncing Data
                // (3 / 10)". A queue that is not publishing gets an action row instead, and an
                // empty queue adds no sync row at all.
                var syncDetailsOutboundMessages = _realtimeService.GetOutboundMessages().Count;
                if (_realtimeService.PublishStatus.IsPublishing && syncDetailsOutboundMessages > 0)
                {
                    items.Add(ListControlItem.CreateLabel($"Syncing Data ({syncDetailsOutboundMessages} / {_realtimeService.PublishStatus.TotalNumOfMessagesPublishing})"));
                }
                else if (!_realtimeService.PublishStatus.IsPublishing && syncDetailsOutboundMessages > 0)
                {
                    // The action reads "Go Online" if either connection is down and "Sync" only
                    // when both are up; both invoke SyncDataAction.
                    var actionText = !_realtimeService.HasInternetConnection || !_realtimeService.HasRealtimeConnection ? "Go Online" : "Sync";
                    items.Add(ListControlItem.CreateAction("\uF071", actionText, "\uF054", null, SyncDataAction));
                }

                if (_realtimeService.LastSyncedOn != null)
                {
                    // LastSyncedOn is converted to the device's local time before the day, month
                    // and time are formatted.
                    var lastSynced = _realtimeService.LastSyncedOn.Value.LocalDateTime;
                    items.Add(ListControlItem.CreateLabel($"Last Data Sync: {lastSynced.DisplayDayMonth()} at {lastSynced.ToDisplayTime()}"));
                }
                else
                {
                    items.Add(ListControlItem.CreateLabel("Not yet synced"));
                }

                if (!_isAdvancedSettingsVisible)
                {
                    items.Add(ListControlItem.CreateAction("\uF1DE", "Advanced Settings", "\uF054", null, AdvancedSettingsAction));
                }
                else
                {
                    items.Add(ListControlItem.CreateAction("\uF071", "Manual Sync", "\uF054", null, ManualSyncDataAction));
                }
                return items;
            }
        }

        /// <summary>
        /// Gets the sync command.
        /// </summary>
        public Action<object> SyncDataAction => (data) =>
        {
            // Checking if there is an internet connection
            if (!_realtimeService.HasInternetConnection)
            {
                _messagingService.DisplayAlert("Offline User", "Harbourlog 4 could not detect an available internet connection. Please check your settings and try again.", "Close");
                return;
            }

            // Internet is known to be present here; without a realtime connection the user is sent
            // to the Login page, and only with one is a publish triggered directly.
            if (!_realtimeService.HasRealtimeConnection)
            {
                _messagingService.NavigateToPage(this, "Login");
            }
            else
            {
                _realtimeService.ManualPublish();
            }
        };

        /// <summary>
        /// Gets the AdvancedSettingsAction.
        /// </summary>
        private Action<object> AdvancedSettingsAction => (data) =>
        {
            // Setting the flag alone does not refresh the view, so the change notification is
            // needed for the getter to swap the Advanced Settings row for Manual Sync.
            _isAdvancedSettingsVisible = true;
            OnPropertyChanged(nameof(ConnectionStatusItems));
        };

        /// <summary>
        /// Gets the sync command.
        /// </summary>
        private Action<object> ManualSyncDataAction => async (data) =>
        {
            // Checking if there is an internet connection
            if (!_realtimeService.HasInternetConnection)
            {
                await _messagingService.DisplayAlert("Offline User", "Harbourlog 4 could not detect an available internet connection. Please check your settings and try again.", "Close");
                return;
            }
            var canContinue = true;
            if (!_realtimeService.HasRealtimeConnection)
            {
                // The confirmation is asked only when the realtime connection is down; a false
                // result cancels, and with a live connection the sync proceeds without asking.
                canContinue = await _messagingService.DisplayAlert("Manual Sync", "Proceed with manual sync option only if you can't Go Online.", "Manual Sync", "Cancel");
            }
            if (!canContinue)
            {
                return;
            }

            try
            {
                // Any message still queued after ManualPublish counts as a failure: the throw
                // sends control into the catch block, which logs and then clears the queue.
                _realtimeService.ManualPublish();
                var existingOutboundMessages = _realtimeService.GetOutboundMessages();
                if (existingOutboundMessages.Any())
                {
                    throw new Exception($"{existingOutboundMessages.Count} messages could not be synced");
                }
            }
            catch (Exception ex)
            {
                var customProperties = new List<string>
                {
                    "SendSyncDataToAppCenter Failed",
                    ex?.Message,
                    ex?.StackTrace,
                    ex?.InnerException?.ToString()
                };

                // Log failed messages
                foreach (var message in _realtimeService.GetOutboundMessages())
                {
                    // Each message is serialized in its own try, so one message that fails to
                    // serialize adds an error line and the rest are still logged.
                    try
                    {
                        customProperties.Add(Newtonsoft.Json.JsonConvert.SerializeObject(message));
                    }
                    catch (Exception e)
                    {
                        customProperties.Add("Message didn't parse: " + e.Message);
                    }
                }

                // Delete bad jobs
                _realtimeService.DeleteAllOutboundMessages();
                // The report is sent after the queue is cleared, but the serialized messages were
                // already copied into customProperties, so they are still included.
                _appCenterReporterService.ReportException(ex, customProperties);
            }
            // Update view in all cases
            RefreshConnectionStatusItems();
        };

        /// <summary>
        /// Gets the session label.
        /// </summary>
        public string SessionLabel => "Connection Status";

        /// <summary>
        /// Gets the session items.
        /// </summary>
        public List<ListControlItem> SessionItems => new List<ListControlItem>()
        {
            ListControlItem.CreateAction("\uF52B", "Logout", "\uF054", null, LogoutAction),
        };

        /// <summary>
        /// Gets the logout command.
        /// </summary>
        public Action<object> LogoutAction => (data) =>
        {
            // Checking if there is an internet connection
            if (!_realtimeService.HasInternetConnection)
            {
                _messagingService.DisplayAlert("Offline User", "Harbourlog 4 could not detect an available internet connection. Please check your settings and try again.", "Close");
                return;
            }

            // Checking there the outbound queue for messages
            if (_realtimeService.GetOutboundMessages().Any())
            {
                _messagingService.DisplayAlert("Pending updates", "You cannot logout with pending updates. Go online and try again or contact support if the problem persists.", "Close");
                return;
            }

            _messagingService.NavigateToPage(this, "Logout");
        };

        /// <summary>
        /// Notification that the view model is about to close a page.
        /// </summary>
        /// <returns> A <see cref="Task"/> representing the asynchronous operation. </returns>
        public new async Task<bool> OnClosing()
        {
            // Declared with new rather than override, so a call made through a
            // BaseViewModelContent reference runs only the base version. Because this class
            // re-implements IClosePage, calls through that interface reach this method. The base
            // call removes the base handlers, the next lines remove this class's own handlers, and
            // the result is always true.
            await base.OnClosing();

            _realtimeService.ConnectionChanged -= RefreshConnectionStatusItems;
            _realtimeService.OutboundMessagesSent -= RefreshConnectionStatusItems;

            return true;
        }
    }
}
