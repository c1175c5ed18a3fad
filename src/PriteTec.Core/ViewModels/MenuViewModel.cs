/*
 * Backs the side menu. It builds the list of navigation items, shows the signed-in name and online
 * status, and sends taps to pages by key through the messaging service. The seafarer is read once
 * at construction. The connection-change handler is attached in the constructor and detached in
 * OnClosing, and each change re-raises IsOnline so bindings read the live connection state again.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

using MvvmHelpers;
using PriteTec.Core.Commands;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Services;

namespace PriteTec.Core.ViewModels
{
    public class MenuViewModel : BaseViewModel, IClosePage
    {
        private readonly IRealtimeService _realtimeService;
        protected readonly IMessagingService _messagingService;
        protected readonly INotificationService _notificationService;
        protected readonly IUpdateService _updateService;
        protected readonly IDateTimeProviderService _dateTimeProviderService;

        /// <summary>
        /// A snapshot taken at construction. Username and the choice of vessel item use it and do
        /// not see later changes.
        /// </summary>
        private readonly Seafarer _seafarer;
        private ICommand _accountSettingsCommand;
        private ICommand _menuItemCommand;

        public MenuViewModel(
            IMessagingService messagingService,
            ISeafarerService crewService,
            IRealtimeService realtimeService,
            INotificationService notificationService,
            IUpdateService updateService,
            IDateTimeProviderService dateTimeProviderService)
        {
            _realtimeService = realtimeService;
            _messagingService = messagingService;
            _notificationService = notificationService;
            _updateService = updateService;
            _dateTimeProviderService = dateTimeProviderService;

            _seafarer = crewService.GetSeafarer();
            _realtimeService.ConnectionChanged -= OnMenuConnectionChanged;
            // Attached for this instance's lifetime; OnClosing removes it.
            _realtimeService.ConnectionChanged += OnMenuConnectionChanged;
        }

        /// <summary>
        /// A new collection of eight items is built on every read. The fifth item is Depart Vessel
        /// when the seafarer has an active sea service on today's date, otherwise Join Vessel.
        /// </summary>
        public ObservableCollection<Models.DisplayModels.MenuItem> MenuItems
        {
            get
            {
                var today = new Models.DisplayModels.MenuItem(MenuItemType.Today, "Today", "Today", "\uF017", "TodayMenuItem");
                var dashboard = new Models.DisplayModels.MenuItem(MenuItemType.Dashboard, "Dashboard", "Dashboard", "\uF080", "DashboardMenuItem");
                var timeEntry = new Models.DisplayModels.MenuItem(MenuItemType.TimeEntry, "Time Entry", "Time Entry", "\uF02D", "TimeEntryMenuItem");
                var timesheets = new Models.DisplayModels.MenuItem(MenuItemType.Timesheets, "Timesheets", "Timesheets", "\uF56D", "TimesheetsMenuItem");
                var departVessel = new Models.DisplayModels.MenuItem(MenuItemType.DepartVessel, "Depart Vessel", "Depart Vessel", "\uF2F5", "DepartVesselMenuItem");
                var joinVessel = new Models.DisplayModels.MenuItem(MenuItemType.JoinVessel, "Join Vessel", "Join Vessel", "\uF2F6", "JoinVesselMenuItem");
                var settings = new Models.DisplayModels.MenuItem(MenuItemType.Settings, "Settings", "Settings", "\uF013", "SettingsMenuItem");
                var help = new Models.DisplayModels.MenuItem(MenuItemType.Help, "Help", "User Manual", "\uF059", "HelpMenuItem");
                var about = new Models.DisplayModels.MenuItem(MenuItemType.About, "About", "About", "\uF05A", "AboutMenuItem");

                var vesselMenu = _seafarer.HasActiveSeaService(_dateTimeProviderService.DateNow)
                    ? departVessel
                    : joinVessel;

                return new ObservableCollection<Models.DisplayModels.MenuItem>
                {
                    today,
                    dashboard,
                    timeEntry,
                    timesheets,
                    vesselMenu,
                    settings,
                    help,
                    about,
                };
            }
        }

        /// <summary>
        /// IsOnline has no stored value, so raising the change makes bindings read the current
        /// connection state.
        /// </summary>
        public void Init()
        {
            OnPropertyChanged("IsOnline");
        }

        /// <summary>
        /// Read live from the realtime service on each access.
        /// </summary>
        public bool IsOnline
        {
            get { return _realtimeService.HasRealtimeConnection; }
        }

        public string Username
        {
            get { return _seafarer.FullName; }
        }

        public string LoggedInAsLabel { get { return "Logged in as:"; } }

        public string OfflineWarningMessage { get { return "Go Online"; } }

        public string GoOnlineIcon { get { return "\uF071"; } }

        public string AccountSettingsIcon { get { return "\uF509"; } }

        public ICommand AccountSettingsCommand
        {
            get { return _accountSettingsCommand ?? (_accountSettingsCommand = new AnonymousCommand(() => _messagingService.NavigateToPage(this, "AccountSettings"))); }
        }

        public ICommand MenuItemCommand
        {
            // Each tap navigates using the tapped item's MessageKey as the page key.
            get { return _menuItemCommand ?? (_menuItemCommand = new AnonymousCommand<Models.DisplayModels.MenuItem>((item) => _messagingService.NavigateToPage(this, item.MessageKey))); }
        }

        /// <summary>
        /// Runs on every connection change reported by the realtime service, refreshing the online
        /// indicator.
        /// </summary>
        private void OnMenuConnectionChanged()
        {
            OnPropertyChanged("IsOnline");
        }

        /// <summary>
        /// Detaches the connection handler so a closed menu no longer receives connection changes,
        /// and always returns true.
        /// </summary>
        public async Task<bool> OnClosing()
        {
            await Task.Run(() => _realtimeService.ConnectionChanged -= OnMenuConnectionChanged);

            return true;
        }
    }
}
