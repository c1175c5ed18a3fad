/*
 * Lists the seafarer's timesheets in four sections, each filtered by the validation status a
 * timesheet has on today's date. A tapped timesheet opens the details modal with this instance as
 * its parent. TimesheetViewingStatus, which TimesheetDetailsViewModel also writes, steers Init:
 * None reloads the lists, Requested opens the report file and moves to Viewed, and Viewed pushes
 * the details page again. The list properties are rebuilt on every read, so InitTimesheets only
 * replaces _timesheets and raises change notifications.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using PriteTec.Core.Commands;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Services;
using Xamarin.Essentials;

namespace PriteTec.Core.ViewModels
{
    public class TimesheetsViewModel : BaseViewModelContent
    {
        private readonly IFileService _fileService;
        private readonly IPackageService _packageService;
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly ISeafarerService _seafarerService;

        public TimesheetsViewModel(
            IRealtimeService realtimeService,
            IMessagingService messagingService,
            IFileService fileService,
            IPackageService packageService,
            IDateTimeProviderService dateTimeProviderService,
            ISeafarerService seafarerService
            ) : base(realtimeService, messagingService)
        {
            _fileService = fileService;
            _packageService = packageService;
            _dateTimeProviderService = dateTimeProviderService;
            _seafarerService = seafarerService;
        }


        #region AwaitingSignatureTimesheets

        public string AwaitingSignatureLabel => "Timesheets awaiting your signature";

        /// <summary>
        /// The status comes from GetValidationStatusOnDate rather than the stored ValidationStatus,
        /// matching what the details page checks. Each item carries its Timesheet as the data
        /// handed to NavigateToTimesheetDetails.
        /// </summary>
        public List<ListControlItem> AwaitingSignatureTimesheets => _timesheets
            .Where(r => r.GetValidationStatusOnDate(_dateTimeProviderService.DateNow) == ValidationStatus.NotSignedOff)
            .Select(x =>
                ListControlItem.CreateSubtitledAction("\uf071", x.Title, x.Subtitle, "\uf054", "Yellow", x, NavigateToTimesheetDetails))
            .ToList();

        /// <summary>
        /// Builds the whole list again just to test whether it has any entry.
        /// </summary>
        public bool IsAwaitingSignatureTimesheetsVisible => AwaitingSignatureTimesheets.Any();
        #endregion End AwaitingSignatureTimesheets
        
        #region AwaitingMasterSignOffTimesheets

        public string AwaitingMasterSignOffLabel => "Timesheets awaiting sign-off by Master";

        public List<ListControlItem> AwaitingMasterSignOffTimesheets => _timesheets
            .Where(r => r.GetValidationStatusOnDate(_dateTimeProviderService.DateNow) == ValidationStatus.SignedOff)
            .Select(x =>
                ListControlItem.CreateSubtitledAction("\uf017", x.Title, x.Subtitle, "\uf054", "Black", x, NavigateToTimesheetDetails))
            .ToList();

        public bool IsAwaitingMasterSignOffTimesheetsVisible => AwaitingMasterSignOffTimesheets.Any();
        #endregion End AwaitingMasterSignOffTimesheets
        
        #region FullySignedTimesheets

        public string FullySignedLabel => "Fully signed timesheets";

        public List<ListControlItem> FullySignedTimesheets => _timesheets
            .Where(r => r.GetValidationStatusOnDate(_dateTimeProviderService.DateNow) == ValidationStatus.FullyValidated)
            .Select(x =>
                ListControlItem.CreateSubtitledAction(null, x.Title, x.Subtitle, "\uf054", "Black", x, NavigateToTimesheetDetails))
            .ToList();
        
        public bool IsFullySignedTimesheetsVisible => FullySignedTimesheets.Any();
        #endregion End FullySignedTimesheets

        #region CurrentMonthTimesheets

        public string CurrentMonthLabel => "Current month timesheet";

        public List<ListControlItem> CurrentMonthTimesheets => _timesheets
            .Where(r => r.GetValidationStatusOnDate(_dateTimeProviderService.DateNow) == ValidationStatus.NotReady)
            .Select(x =>
                ListControlItem.CreateSubtitledAction(null, x.Title, x.Subtitle, "\uf054", "Yellow", x, NavigateToTimesheetDetails))
            .ToList();

        public bool IsCurrentMonthTimesheetsVisible => CurrentMonthTimesheets.Any();
        #endregion End CurrentMonthTimesheets

        /// <summary>
        /// Written here and by the details page, but read only in Init, so a change takes effect
        /// the next time Init runs.
        /// </summary>
        public TimesheetViewingStatus TimesheetViewingStatus { get; set; }
        /// <summary>
        /// Shared with the details page, which reads it and updates its ValidationStatus in place.
        /// </summary>
        public Timesheet SelectedTimesheet { get; set; }

        /// <summary>
        /// The data is cast to Timesheet, which every list item built above supplies. The same
        /// instance is pushed as the modal page's view model.
        /// </summary>
        private Action<object> NavigateToTimesheetDetails => data =>
        {
            SelectedTimesheet = (Timesheet)data;
            _messagingService.PushModalPage(this, "Timesheet Details");
        };

        #region OlderTimesheetsHint

        public string OlderTimesheetsNote => "NOTE: For older timesheets please visit our website";
        public string AdminPageUrl => _packageService.PriteTecAdminUrl;

        private ICommand _tapOlderTimesheetsNoteCommand;
        public ICommand TapOlderTimesheetsNoteCommand => _tapOlderTimesheetsNoteCommand ??= new AnonymousCommand(async () =>
        {
            await Browser.OpenAsync("https://" + _packageService.PriteTecAdminUrl, BrowserLaunchMode.SystemPreferred);
        });

        #endregion OlderTimesheetsHint

        /// <summary>
        /// Starts empty so the list properties return empty lists before the first InitTimesheets.
        /// </summary>
        List<Timesheet> _timesheets = new List<Timesheet>();

        public void Init()
        {
            // A status value not listed here leaves the page unchanged.
            switch (TimesheetViewingStatus)
            {
                case TimesheetViewingStatus.None:
                    InitTimesheets();
                    break;
                case TimesheetViewingStatus.Requested:
                    InitViewTimesheet();
                    break;
                case TimesheetViewingStatus.Viewed:
                    InitTimesheetDetails();
                    break;
            }

            return;
        }
        
        public void InitViewTimesheet()
        {
            // Opens the report stored under TimesheetsPath by the timesheet's Filename in the
            // device's default app. It then moves to Viewed so the next Init shows the details
            // page again instead of reopening the file. SelectedTimesheet must already be set.
            var filepath = Path.Combine(_packageService.TimesheetsPath, SelectedTimesheet.Filename);
            _fileService.OpenFileInDefaultApp(filepath);
            TimesheetViewingStatus = TimesheetViewingStatus.Viewed;
        }

        private void InitTimesheetDetails()
        {
            _messagingService.PushModalPage(this, "Timesheet Details");
        }

        private void InitTimesheets()
        {
            // A change is raised for every bound section property, labels included, because each
            // getter recomputes from _timesheets when read.
            _timesheets = _seafarerService.GetAllTimesheets();
            OnPropertyChanged(nameof(AwaitingSignatureLabel));
            OnPropertyChanged(nameof(AwaitingSignatureTimesheets));
            OnPropertyChanged(nameof(IsAwaitingSignatureTimesheetsVisible));
            OnPropertyChanged(nameof(AwaitingMasterSignOffLabel));
            OnPropertyChanged(nameof(AwaitingMasterSignOffTimesheets));
            OnPropertyChanged(nameof(IsAwaitingMasterSignOffTimesheetsVisible));
            OnPropertyChanged(nameof(CurrentMonthLabel));
            OnPropertyChanged(nameof(CurrentMonthTimesheets));
            OnPropertyChanged(nameof(IsCurrentMonthTimesheetsVisible));
            OnPropertyChanged(nameof(FullySignedLabel));
            OnPropertyChanged(nameof(FullySignedTimesheets));
            OnPropertyChanged(nameof(IsFullySignedTimesheetsVisible));
        }
    }
}
