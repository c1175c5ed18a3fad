/*
 * Edits a parent's watchkeeper and hours-may-vary flags in a modal. Init copies both flags into
 * local fields and builds two toggles that write only to those copies. The parent sees the changes
 * only when the confirm command hands them to ValidateWatchkeeperDetails and closes the modal.
 * Init must run before the command, since the command uses the stored parent.
 */
using PriteTec.Core.Commands;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Services;
using System.Collections.Generic;
using System.Windows.Input;

namespace PriteTec.Core.ViewModels
{
    public class WatchkeeperDetailsViewModel : BaseViewModelModal
    {
        private IWatchkeeperDetails _parent;
        private bool _watchkeeper;
        private bool _nwkHoursMayVary;
        private List<ListControlItem> _watchkeeperDetailsList;
        private ICommand _watchkeeperDetailsCommand;

        public WatchkeeperDetailsViewModel(IMessagingService messagingService) : base(messagingService)
        {
        }
        
        public void Init(IWatchkeeperDetails parent)
        {
            _parent = parent;
            _watchkeeper = parent.Watchkeeper;
            _nwkHoursMayVary = parent.NwkHoursMayVary;

            WatchkeeperDetailsList = new List<ListControlItem>()
            {
                ListControlItem.CreateToggle("Watchkeeper", _watchkeeper, data => _watchkeeper = (bool)data),
                ListControlItem.CreateToggle("Hours may vary?", _nwkHoursMayVary, data => _nwkHoursMayVary = (bool)data),
            };
        }

        public string Description => "Edit or confirm if watchkeeping and if exact times of non-watchkeeping hours may vary";
        public List<ListControlItem> WatchkeeperDetailsList
        {
            get => _watchkeeperDetailsList;
            private set => SetProperty(ref _watchkeeperDetailsList, value);
        }
        public string WatchkeeperDetailsButtonText => "Confirm";
        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public ICommand WatchkeeperDetailsCommand => _watchkeeperDetailsCommand ??= new AnonymousCommand(() =>
        {
            _parent.ValidateWatchkeeperDetails(_watchkeeper, _nwkHoursMayVary);
            _messagingService.PopModalPage(this);
        });
    }
}
