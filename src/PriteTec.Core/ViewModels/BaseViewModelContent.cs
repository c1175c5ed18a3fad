using MvvmHelpers;
using PriteTec.Core.Commands;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PriteTec.Core.ViewModels
{
    /// <summary>
    /// Base view model. Inherit from this class to show a navigation bar.
    /// </summary>
    public class BaseViewModelContent : BaseViewModel, IClosePage
    {
        protected internal readonly IMessagingService _messagingService;
        protected internal readonly IRealtimeService _realtimeService;
        private ICommand _onlineToolbarItemCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseViewModelContent"/> class.
        /// </summary>
        /// <param name="realtimeService">Realtime service.</param>
        /// <param name="messagingService">Messaging service.</param>
        public BaseViewModelContent(
            IRealtimeService realtimeService,
            IMessagingService messagingService)
        {
            _realtimeService = realtimeService;
            _messagingService = messagingService;

            // Removing a handler that is not subscribed does nothing. Each remove-then-add pair
            // leaves exactly one subscription for this instance.
            _realtimeService.ConnectionChanged -= OnSyncDetailsChanged;
            // While subscribed, the service holds a reference to this view model and keeps it
            // alive until OnClosing removes the handlers.
            _realtimeService.ConnectionChanged += OnSyncDetailsChanged;

            _realtimeService.OutboundMessagesSent -= OnSyncDetailsChanged;
            _realtimeService.OutboundMessagesSent += OnSyncDetailsChanged;

            OnPropertyChanged(nameof(OnlineToolbarItemText));
        }

        /// <summary>
        /// Get sync details.
        /// </summary>
        public string OnlineToolbarItemText
        {
            get
            {
                // Fetched once per read, so Any and Count see the same list. Example: 3 queued
                // while a batch of 10 publishes gives "(Syncing 3 / 10)".
                var outboundMessages = _realtimeService.GetOutboundMessages();
                // If nothing is queued, the text is empty even while publishing. Queued messages
                // with no publish in progress show "(Sync)".
                if (outboundMessages.Any() && _realtimeService.PublishStatus.IsPublishing)
                {
                    return $"(Syncing {outboundMessages.Count} / {_realtimeService.PublishStatus.TotalNumOfMessagesPublishing})";
                }
                else if (outboundMessages.Any())
                {
                    return "(Sync)";

                }
                return "";
            }
        }

        /// <summary>
        /// OnOnlineToolbarItemCommand command.
        /// </summary>
        public ICommand OnlineToolbarItemCommand =>
            _onlineToolbarItemCommand ??
            (_onlineToolbarItemCommand = new AnonymousCommand(
                () =>
                {
                    OnOnlineToolbarItemCommand();
                }));

        /// <summary>
        /// Goes to account settings.
        /// </summary>
        public void OnOnlineToolbarItemCommand()
        {
            _messagingService.NavigateToPage(this, "AccountSettings");
        }

        /// <summary>
        /// Called when the connection changes.
        /// </summary>
        private void OnSyncDetailsChanged()
        {
            // Both events call this. The text is recomputed on each read, so only the notification
            // is needed.
            OnPropertyChanged(nameof(OnlineToolbarItemText));
        }

        /// <summary>
        /// Notification that the view model is about to close a page.
        /// </summary>
        /// <returns> A <see cref="Task"/> representing the asynchronous operation. </returns>
        public virtual async Task<bool> OnClosing()
        {
            // Both handlers are removed here, on a thread-pool thread.
            await Task.Run(() =>
               {
                   _realtimeService.ConnectionChanged -= OnSyncDetailsChanged;
                   _realtimeService.OutboundMessagesSent -= OnSyncDetailsChanged;
               });
            // The base always returns true. Overrides can return a different result.
            return true;
        }
    }
}
