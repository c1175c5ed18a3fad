/*
 * Backs the settings screen with labelled sections, each a list of ListControlItem whose
 * Action<object> callbacks navigate, open a modal or write a setting. The seafarer is read once in
 * the constructor and used as a snapshot. The notification, interval, staging and demo lists are
 * built on first read and cached, while AccountSettingsItems is rebuilt on every read.
 * IsStagingEnvironment and IsDemoUser tell whether the extra sections apply. Both logging-mode
 * actions ask for confirmation, flip LoggingMode between Manual and Auto, set AppPackageStatus and
 * navigate to Login; only the staging one first sends a delete of the coming month's hour records.
 */
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Core.Commands;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Services;
using System;
using System.Collections.Generic;

namespace PriteTec.Core.ViewModels
{
    public class SettingsViewModel : BaseViewModelContent
    {
        private readonly ISettingsService _settingsService;
        private readonly IPackageService _packageService;
        readonly ITimelineService _timelineService;
        readonly ISyncService _syncService;
        readonly IDateTimeProviderService _dateTimeProviderService;
        readonly INotificationService _notificationService;

        /// <summary>
        /// Snapshot taken at construction; later changes to the seafarer are not seen here.
        /// </summary>
        private readonly Models.DataModels.Seafarer _seafarer;

        public SettingsViewModel(IRealtimeService realtimeService, IMessagingService messagingService, INotificationService notificationService, ISettingsService settingsService, IPackageService packageService, ISeafarerService seafarerService, ITimelineService timelineService, ISyncService syncService, IDateTimeProviderService dateTimeProviderService) : base(realtimeService, messagingService)
        {
            _settingsService = settingsService;
            _packageService = packageService;
            _timelineService = timelineService;
            _syncService = syncService;
            _dateTimeProviderService = dateTimeProviderService;
            _notificationService = notificationService;
            _seafarer = seafarerService.GetSeafarer();
        }

        public string AccountSettingsLabel => "Account Settings";
        /// <summary>
        /// Rebuilt on each read from the snapshot; a null FullName shows as an empty label.
        /// </summary>
        public List<ListControlItem> AccountSettingsItems => new List<ListControlItem>
        {
            ListControlItem.CreateAction("\uF2BD", _seafarer.FullName ?? "", "\uF054", null, NavigateAccountSettings)
        };
        private Action<object> NavigateAccountSettings => data => _messagingService.NavigateToPage(this, "AccountSettings");

        public string EnablePushNotificationsLabel => "Notifications";
        List<ListControlItem> _enablePushNotificationsItems;
        /// <summary>
        /// The toggle's starting state is read from CanNotify only when the list is first built;
        /// after that the cached list is returned.
        /// </summary>
        public List<ListControlItem> EnablePushNotificationsItems => _enablePushNotificationsItems ?? (_enablePushNotificationsItems = new List<ListControlItem>
        {
            ListControlItem.CreateToggle("Enable Push Notifications", _notificationService.CanNotify, ChangeCanNotifyEndOfSegment),
            ListControlItem.CreateAction("\uF071", "Upcoming Events", "\uF054", null, NavigateToUpcomingEvents),
        });
        /// <summary>
        /// The toggle passes its value as object, so Convert.ToBoolean turns it back into a bool.
        /// </summary>
        private Action<object> ChangeCanNotifyEndOfSegment => data => _notificationService.CanNotify = Convert.ToBoolean(data);
        private Action<object> NavigateToUpcomingEvents => data => _messagingService.PushModalPage(this, "Upcoming Events");

        /// <summary>
        /// Any LoggingMode other than "Manual", including null, is shown as Auto.
        /// </summary>
        public string LoggingModeText => @"Logging Mode: " + (_settingsService.LoggingMode == "Manual" ? "Manual" : "Auto");
        List<ListControlItem> _hourIntervalItems;
        /// <summary>
        /// The picker offers 15, 30 or 60 minutes, with HourIntervalInMinutes as the current
        /// selection.
        /// </summary>
        public List<ListControlItem> HourIntervalItems => _hourIntervalItems ?? (_hourIntervalItems = new List<ListControlItem>
        {
            ListControlItem.CreatePicker(
                "Logging Interval (mins)", new List<object>{ 15, 30, 60 }, _settingsService.HourIntervalInMinutes, ChangeLoggingInterval
            )
        });
        /// <summary>
        /// HourInterval stores MinutesInAnHour divided by the chosen minutes, an integer count of
        /// intervals per hour rather than minutes.
        /// </summary>
        private Action<object> ChangeLoggingInterval => data => _settingsService.HourInterval = DateTimeProviderService.MinutesInAnHour / Convert.ToInt32(data);

        /// <summary>
        /// Every environment other than Live counts as staging.
        /// </summary>
        public bool IsStagingEnvironment => _packageService.AppEnvironment != AppEnvironment.Live;
        public string StagingOptionsLabel => "Staging Options";
        List<ListControlItem> _stagingOptionsItems;
        public List<ListControlItem> StagingOptionsItems => _stagingOptionsItems ?? (_stagingOptionsItems = new List<ListControlItem>
        {
            ListControlItem.CreateAction(null, "Change Logging Mode", "\uF054", null, ChangeLoggingMode),
            ListControlItem.CreateAction(null, "What's New?", "\uF054", null, ShowWhatIsNew),
            ListControlItem.CreateAction(null, "Edit Schedule - TEST", "\uF054", null, ShowEditSchedule),
        });
        /// <summary>
        /// Async lambda stored as Action&lt;object&gt;, so it runs as async void and the caller
        /// cannot await it or catch its exceptions.
        /// </summary>
        private Action<object> ChangeLoggingMode => async data =>
        {
            var answer = await _messagingService.DisplayAlert("Change Logging Mode", "This will erase all your local data and restart the App. Do you wish to continue?", "Change Mode", "Cancel");
            if (!answer) return;
            // The window starts now, so only records from the current moment to 31 days ahead are
            // covered; the same list is passed as both arguments.
            var timelines = _timelineService.GetTimelines(_dateTimeProviderService.DateNow, _dateTimeProviderService.DateNow.AddDays(31));
            await _syncService.SendHourRecordDelete(timelines, timelines);
            _settingsService.AppPackageStatus = AppPackageStatus.NewerVersionInstalled;
            // Flips the mode: Manual becomes Auto, and any other value becomes Manual.
            _settingsService.LoggingMode = _settingsService.LoggingMode != "Manual" ? "Manual" : "Auto";
            _messagingService.NavigateToPage(this, "Login");
        };
        private Action<object> ShowWhatIsNew => data => _messagingService.NavigateToPage(this, "What's New");
        private Action<object> ShowEditSchedule => data => _messagingService.PushModalPage(this, "Change Schedule");

        /// <summary>
        /// Read from the constructor snapshot, so it stays fixed for this view model's lifetime.
        /// </summary>
        public bool IsDemoUser => _seafarer.WorkspaceId == 2;
        public string DemoOptionsLabel => "Advanced Settings";
        List<ListControlItem> _demoOptionsItems;
        public List<ListControlItem> DemoOptionsItems => _demoOptionsItems ?? (_demoOptionsItems = new List<ListControlItem>
        {
            ListControlItem.CreateAction(null, "Change Logging Mode", "\uF054", null, ChangeLoggingModeForDemo),
        });
        /// <summary>
        /// Same as ChangeLoggingMode, except that no hour-record delete is sent before switching.
        /// </summary>
        private Action<object> ChangeLoggingModeForDemo => async data =>
        {
            var answer = await _messagingService.DisplayAlert("Change Logging Mode", "This will erase all your local data and restart the App. Do you wish to continue?", "Change Mode", "Cancel");
            if (!answer) return;
            _settingsService.AppPackageStatus = AppPackageStatus.NewerVersionInstalled;
            _settingsService.LoggingMode = _settingsService.LoggingMode != "Manual" ? "Manual" : "Auto";
            _messagingService.NavigateToPage(this, "Login");
        };
    }
}
