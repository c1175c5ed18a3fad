/*
 * Drives the modal details page for one timesheet chosen in TimesheetsViewModel. Init reads the
 * parent's SelectedTimesheet and its validation status on today's date, and from these decides
 * which of the sign-off, withdraw and last-day disclaimer controls show. ViewCommand gets the
 * report file, which is cached, downloaded or rendered on the server, then hands control back to
 * the parent through TimesheetViewingStatus and pops the page. Sign-off and withdrawal send the
 * request, lock or unlock the timelines for the timesheet's dates, store the new status on the
 * shared Timesheet object and run Init again. Init must run before any command, because every
 * command reads _parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using PriteTec.Core.Commands;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.Constants;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Services;
using PriteTec.Core.Services.UserPrompts;
using Xamarin.Essentials;

namespace PriteTec.Core.ViewModels
{
    public class TimesheetDetailsViewModel : BaseViewModelModal
    {
        /// <summary>
        /// Set only by Init: the list page whose SelectedTimesheet and TimesheetViewingStatus this
        /// class both reads and writes.
        /// </summary>
        private TimesheetsViewModel _parent;
        /// <summary>
        /// Read once in the constructor, only to prefill the signature name.
        /// </summary>
        private readonly Seafarer _seafarer;
        private readonly ISeafarerService _seafarerService;
        private readonly ITimelineService _timelineService;
        private readonly ISyncService _syncService;
        private readonly IActiveReportsService _reportsService;
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly IUserPromptService _userPromptService;
        private readonly IRealtimeService _realtimeService;
        private readonly IAppCenterReporterService _appCenterReporterService;
        private readonly IAnalyticsService _analyticsService;

        public TimesheetDetailsViewModel(
            IRealtimeService realtimeService,
            IMessagingService messagingService,
            ISeafarerService seafarerService,
            ITimelineService timelineService,
            ISyncService syncService,
            IActiveReportsService activeReportsService,
            IDateTimeProviderService dateTimeProviderService,
            IAppCenterReporterService appCenterReporterService,
            IUserPromptService userPromptService,
            IAnalyticsService analyticsService
            ): base(messagingService)
        {
            _seafarerService = seafarerService;
            _timelineService = timelineService;
            _syncService = syncService;
            _reportsService = activeReportsService;
            _dateTimeProviderService = dateTimeProviderService;
            _userPromptService = userPromptService;
            _realtimeService = realtimeService;
            _appCenterReporterService = appCenterReporterService;
            _analyticsService = analyticsService;

            // Setting Username goes through its validating setter, so the warning text and the
            // sign-off button's enabled state are right from the start. An empty abbreviated name
            // shows the missing-signature warning.
            _seafarer = _seafarerService.GetSeafarer();
            Username = GetAbbreviatedName(_seafarer?.FirstName, _seafarer?.LastName);
        }

        private string _timesheetDetailsTitle;
        public string TimesheetDetailsTitle
        {
            get => _timesheetDetailsTitle;
            set => SetProperty(ref _timesheetDetailsTitle, value);
        }

        public string ViewLabel => "View Timesheet";

        public void Init(TimesheetsViewModel parent)
        {
            _parent = parent;
            TimesheetDetailsTitle = "Timesheet - " + _parent.SelectedTimesheet.Title;
            // The status is worked out for today's date instead of read from the stored
            // ValidationStatus, so the same timesheet can show different controls on different
            // days.
            var validationStatus = _parent.SelectedTimesheet.GetValidationStatusOnDate(_dateTimeProviderService.DateNow);

            // The disclaimer applies only on the timesheet's last day while it is still unsigned,
            // because signing then also settles the rest of today.
            IsLastDayDisclaimerVisible = _parent.SelectedTimesheet.EndDate == _dateTimeProviderService.DateNow && 
                                         validationStatus == ValidationStatus.NotSignedOff;

            if (IsLastDayDisclaimerVisible)
            {
                // Finds the timeline segment that covers the current moment, with the start
                // included and the end excluded. First throws InvalidOperationException if no
                // segment covers it.
                var seg = _timelineService.GetTimeline(_dateTimeProviderService.DateNow).AllSegments.First(x =>
                    x.StartDateTime <= _dateTimeProviderService.Now && x.EndDateTime > _dateTimeProviderService.Now);
                // A work segment is named with its end time because signing ends it there; any
                // other segment type gets the shorter text.
                if (seg.WorkType == "Work")
                {
                    LastDayDisclaimer2 = "When completing the signoff your current work segment will end at  " +
                                         seg.EndTime.DisplayHourMinute() +
                                         " and the  rest of the day will be marked as rest";
                }
                else
                {
                    LastDayDisclaimer2 =
                        "When completing the signoff the remainder of today will be marked as rest";
                }
                
            }

            // While the disclaimer shows, the sign-off button stays hidden until
            // ConfirmLastDayDisclaimerCommand clears the disclaimer.
            IsSignOffButtonVisible = !IsLastDayDisclaimerVisible &&
                                     validationStatus == ValidationStatus.NotSignedOff;

            // Queued outbound hour-record changes mean the server may not yet hold the latest
            // hours. This only affects the notice, not whether the sign-off button shows.
            var hasPendingHourRecords = _realtimeService.GetOutboundMessages().Any(x => 
                x.Type == "HourRecordUpdated" || x.Type == "HourRecordDeleted");

            IsSignOffNotAvailableTextVisible = validationStatus == ValidationStatus.NotReady || hasPendingHourRecords;
            
            // NotReady wins over pending sync in the message. When neither applies the old text is
            // left as it was, but the flag above hides it.
            if (validationStatus == ValidationStatus.NotReady)
            {
                SignOffNotAvailableText = "Electronic sign-off of the current month is possible at the end of the month or at the end of your sea service assignment";
            } else if (hasPendingHourRecords)
            {
                SignOffNotAvailableText = "Electronic sign-off may not be accurate as there is pending data to sync. Please go online and try again or contact support if the problem persists";
            }

            // Withdrawal is offered only while the status is SignedOff, so not before signing and
            // not once FullyValidated.
            IsWithdrawButtonVisible = validationStatus == ValidationStatus.SignedOff;
        }

        #region View

        private ICommand _viewCommand;

        /// <summary>
        /// Built once and cached. Online, a FullyValidated timesheet reuses a saved file younger
        /// than FullySignedTimesheetCacheMinutes or else downloads the signed report. Any other
        /// status is rendered on the server, fetched by the returned document id and saved.
        /// Offline, only a cached file within OfflineTimesheetCacheMinutes can be shown; otherwise
        /// NoOfflineVersion is displayed.
        /// </summary>
        public ICommand ViewCommand => _viewCommand ??= new AnonymousCommand(async () =>
        {
            try
            {
                // Requested shows neither progress nor error. From here on the status also works
                // as a cancel flag that BackCommand clears.
                RenderReportStatus = RenderReportStatus.Requested;
                if (_realtimeService.HasRealtimeConnection)
                {
                    if (_parent.SelectedTimesheet.ValidationStatus == ValidationStatus.FullyValidated)
                    {
                        var useCache = _reportsService.CanUseCachedFile(_parent.SelectedTimesheet.Filename, ReportConstants.FullySignedTimesheetCacheMinutes);
                        if (!useCache)
                        {
                            RenderReportStatus = RenderReportStatus.DownloadReport;

                            var signOffReport = await _reportsService.DownloadTimesheetSignOffReport(_parent.SelectedTimesheet);
                            // BackCommand sets the status to None while this await is pending, so
                            // the check stops the work once the user has left the page.
                            if (RenderReportStatus == RenderReportStatus.None) return;

                            await _reportsService.SaveReport(signOffReport, _parent.SelectedTimesheet.Filename, true);
                        }
                    }
                    else
                    {
                        RenderReportStatus = RenderReportStatus.RenderReport;
                        var documentId = await _reportsService.RenderReport(_parent.SelectedTimesheet);
                        if (RenderReportStatus == RenderReportStatus.None) return;

                        RenderReportStatus = RenderReportStatus.DownloadReport;
                        var downloadReport = await _reportsService.DownloadReport(documentId);
                        if (RenderReportStatus == RenderReportStatus.None) return;

                        await _reportsService.SaveReport(downloadReport, _parent.SelectedTimesheet.Filename, true);
                    }
                    // Also reached on the cached path, where nothing was awaited, and catches a
                    // Back press during the final save.
                    if (RenderReportStatus == RenderReportStatus.None) return;

                    RenderReportStatus = RenderReportStatus.Done;
                    SetAsFileRequested();
                }
                else
                {
                    var useCache = _reportsService.CanUseCachedFile(_parent.SelectedTimesheet.Filename, ReportConstants.OfflineTimesheetCacheMinutes);
                    if (useCache)
                    {
                        SetAsFileRequested();
                    }
                    else
                    {
                        RenderReportStatus = RenderReportStatus.NoOfflineVersion;
                    }
                }
            } catch (TimeoutException e)
            {
                // The selected timesheet is attached as JSON so the reported exception can be tied
                // to the timesheet that failed.
                var properties = new List<string>();
                if (_parent?.SelectedTimesheet != null)
                {
                    properties.Add(JsonConvert.SerializeObject(_parent?.SelectedTimesheet));
                }
                // Timeout and Error show the same message to the user; they differ only in the
                // status value.
                RenderReportStatus = RenderReportStatus.Timeout;
                _appCenterReporterService.ReportException(e, properties);
            } catch (Exception e)
            {
                var properties = new List<string>();
                if (_parent?.SelectedTimesheet != null)
                {
                    properties.Add(JsonConvert.SerializeObject(_parent?.SelectedTimesheet));
                }
                RenderReportStatus = RenderReportStatus.Error;
                _appCenterReporterService.ReportException(e, properties);
            } finally
            {
                // Runs on every path, including early returns, offline cache hits and failures, so
                // the event counts attempts rather than completed downloads.
                _analyticsService.DownloadTimesheet();
            }
        });

        /// <summary>
        /// Hands the file to the list page: Requested makes TimesheetsViewModel.Init open the saved
        /// file. The modal then closes, and the status is reset so no progress or error text stays
        /// on this instance.
        /// </summary>
        private void SetAsFileRequested()
        {
            _parent.TimesheetViewingStatus = TimesheetViewingStatus.Requested;
            _messagingService.PopModalPage(this);
            RenderReportStatus = RenderReportStatus.None;
        }
        
        #endregion View
        
        #region SignOff

        public string SignOffLabel => "Sign Off";

        private bool _isSignOffButtonVisible;
        public bool IsSignOffButtonVisible
        {
            get => _isSignOffButtonVisible;
            set => SetProperty(ref _isSignOffButtonVisible, value);
        }

        private bool _isSignOffNotAvailableTextVisible;
        public bool IsSignOffNotAvailableTextVisible
        {
            get => _isSignOffNotAvailableTextVisible;
            set => SetProperty(ref _isSignOffNotAvailableTextVisible, value);
        }
        #endregion SignOff
        
        #region Withdraw

        public string WithdrawLabel => "Withdraw";
        
        private bool _isWithdrawButtonVisible;
        public bool IsWithdrawButtonVisible
        {
            get => _isWithdrawButtonVisible;
            set => SetProperty(ref _isWithdrawButtonVisible, value);
        }

        #endregion Withdraw
        
        #region ViewFile
        
        private RenderReportStatus _renderReportStatus;
        public RenderReportStatus RenderReportStatus
        {
            get => _renderReportStatus;
            // Raises no notification for itself. Every set, even with an unchanged value, raises
            // changes for the four display properties derived from it.
            set
            {
                _renderReportStatus = value;
                OnPropertyChanged(nameof(IsGeneratingTimesheet));
                OnPropertyChanged(nameof(GeneratingTimesheetText));
                OnPropertyChanged(nameof(GeneratingTimesheetErrorText));
                OnPropertyChanged(nameof(IsGeneratingTimesheetErrorVisible));
            }
        }
        
        /// <summary>
        /// True only during the two network phases; Requested, Done and None show no progress.
        /// </summary>
        public bool IsGeneratingTimesheet =>
            RenderReportStatus == RenderReportStatus.RenderReport ||
            RenderReportStatus == RenderReportStatus.DownloadReport;

        public string GeneratingTimesheetText
        {
            get
            {
                switch (RenderReportStatus)
                {
                    case RenderReportStatus.RenderReport:
                        return "Generating Timesheet...";
                    case RenderReportStatus.DownloadReport:
                        return "Downloading...";
                    default:
                        return null;
                }
            }
        }

        public bool IsGeneratingTimesheetErrorVisible =>
            RenderReportStatus == RenderReportStatus.Error ||
            RenderReportStatus == RenderReportStatus.Timeout ||
            RenderReportStatus == RenderReportStatus.NoOfflineVersion;

        public string GeneratingTimesheetErrorText
        {
            get
            {
                switch (RenderReportStatus)
                {
                    case RenderReportStatus.Error:
                    case RenderReportStatus.Timeout:
                        return "Error Generating Timesheet. Please contact support";
                    case RenderReportStatus.NoOfflineVersion:
                        return "It is necessary for your device to be online to view your timesheet";
                    default:
                        return null;
                }
            }
        }
        
        #endregion ViewFile

        #region Username

        string _username;
        public string Username
        {
            get => _username;
            // Validation runs before the value is stored, so the warning, and through it
            // IsSignOffButtonEnabled, always matches the current text. The checks run in order:
            // empty, then any character other than letters, whitespace, apostrophe, hyphen, comma
            // and period, then more than 20 characters. Only the first failure is shown.
            set
            {
                // The pattern needs at least one character, but the empty case is handled first by
                // the branch below, so it gets its own message.
                var isValidChar = Regex.IsMatch(value, @"^[\p{L}\s\'\-\,\.]+$");
                if (string.IsNullOrEmpty(value))
                {
                    SignOffWarningLabel = "You need to enter a signature name to sign off the timesheet.";
                }
                else if (!isValidChar)
                {
                    SignOffWarningLabel = "Invalid characters in the signature";
                }
                else if (value.Length > 20)
                {
                    SignOffWarningLabel = "Maximum length is 20 characters";
                }
                else
                {
                    SignOffWarningLabel = null;
                }
                SetProperty(ref _username, value);
            }
        }

        private string _signOffWarningLabel;
        public string SignOffWarningLabel
        {
            get => _signOffWarningLabel;
            set
            {
                SetProperty(ref _signOffWarningLabel, value);
                // The button is enabled exactly when there is no warning, so every rule in
                // Username also gates sign-off.
                IsSignOffButtonEnabled = string.IsNullOrEmpty(_signOffWarningLabel);
            }
        }

        private bool _isSignOffButtonEnabled;
        public bool IsSignOffButtonEnabled
        {
            get => _isSignOffButtonEnabled;
            set => SetProperty(ref _isSignOffButtonEnabled, value);
        }

        public string SignOffTimesheetInstruction => "Confirm or amend your name and tap the button below to sign off this timesheet:";

        private string _signOffNotAvailableText;
        public string SignOffNotAvailableText
        {
            get => _signOffNotAvailableText;
            set => SetProperty(ref _signOffNotAvailableText, value);
        }

        public string SignatureNamePlaceholder => "Signature Name";

        public ICommand SignOffTimesheetCommand => new AnonymousCommand(async () =>
        {
            await OnSignOffTimesheetCommand();
        });
        #endregion username

        /// <summary>
        /// Asks for confirmation naming the current signature. It then sends the signature, locks
        /// the timelines from StartDate to EndDate, stores SignedOff locally, deletes the
        /// pending-signoff prompt and records analytics. Init runs again so the controls match
        /// SignedOff: the sign-off button hides and withdraw shows. Cancelling the dialog does
        /// nothing, and any exception in these steps shows one generic alert.
        /// </summary>
        public async Task OnSignOffTimesheetCommand()
        {
            // Declared outside the try so the failure alert carries the same title.
            var confirmationTitle = "Digital Sign Off - " + _parent.SelectedTimesheet.Title;
            try
            {
                var message = $"Are you sure that you want to sign off this timesheet as {Username}?";
                var isConfirmed = await _messagingService.DisplayAlert(confirmationTitle, message, "Sign Off", "Cancel");
                if (!isConfirmed) return;

                await _syncService.SendDigitalSignature(_parent.SelectedTimesheet, Username);
                await _timelineService.LockTimelines(_parent.SelectedTimesheet.StartDate, _parent.SelectedTimesheet.EndDate);
                UpdateSelectedTimesheetStatus(ValidationStatus.SignedOff);
                _userPromptService.DeleteUserPrompt(UserPromptType.PendingTimesheetSignoff);
                _analyticsService.SignOffTimesheet();
                Init(_parent);
            }
            catch
            {
                await _messagingService.DisplayAlert(confirmationTitle, "There has been a problem submitting this request. Please try again or contact support if the problem persists.", "Close");
            }
        }

        public ICommand WithdrawCommand => new AnonymousCommand(async () => { await OnWithdrawCommand(); });

        /// <summary>
        /// Mirrors sign-off. Once confirmed, it sends the withdrawal, unlocks the same date range,
        /// stores NotSignedOff and runs Init again, which can bring back the sign-off button or the
        /// last-day disclaimer. The confirmation sits outside the try, so only failures after
        /// confirming reach the alert.
        /// </summary>
        public async Task OnWithdrawCommand()
        {
            var isConfirmed = await _messagingService.DisplayAlert("Withdraw Signature",
                "Are you sure that you want to withdraw the signature on this timesheet to allow editing?", "Withdraw",
                "Cancel");
            if (!isConfirmed) return;
            try
            {
                await _syncService.SendWithdrawal(_parent.SelectedTimesheet);
                _timelineService.UnlockTimelines(_parent.SelectedTimesheet.StartDate, _parent.SelectedTimesheet.EndDate);
                UpdateSelectedTimesheetStatus(ValidationStatus.NotSignedOff);
                _userPromptService.DeleteUserPrompt(UserPromptType.PendingTimesheetSignoff);
                _analyticsService.WithdrawTimesheet();
                Init(_parent);
            }
            catch
            {
                await _messagingService.DisplayAlert("Withdraw Signature", "There has been a problem submitting this request. Please try again or contact support if the problem persists.", "Close");
            }
        }
        
        #region LastDayDisclaimer
        
        private bool _isLastDayDisclaimerVisible;
        public bool IsLastDayDisclaimerVisible
        {
            get => _isLastDayDisclaimerVisible;
            set => SetProperty(ref _isLastDayDisclaimerVisible, value);
        }
        public string LastDayDisclaimer1 => "Signing off your timesheet during the month is possible. However we need to clarify your work hours for the remainder of today";

        private string _lastDayDisclaimer2;
        public string LastDayDisclaimer2
        {
            get => _lastDayDisclaimer2;
            set => SetProperty(ref _lastDayDisclaimer2, value);
        }
        public string LastDayDisclaimer3 => "Please confirm this is correct. Alternatively you can edit your hours on the TODAY page then return to this signoff";

        public string ConfirmLastDayDisclaimerLabel => "Confirm";
        public ICommand ConfirmLastDayDisclaimerCommand => new AnonymousCommand(() =>
        {
            IsLastDayDisclaimerVisible = false;
            // Uses the stored ValidationStatus, not the date-based status that Init used.
            IsSignOffButtonVisible = _parent.SelectedTimesheet.ValidationStatus == ValidationStatus.NotSignedOff;
        });
        #endregion LastDayDisclaimer
        
        public ICommand BackCommand => new AnonymousCommand(() =>
        {
            // Setting None here also stops a ViewCommand that is still awaiting. None on the
            // parent makes its next Init reload the list instead of opening a file or this page.
            RenderReportStatus = RenderReportStatus.None;
            _parent.TimesheetViewingStatus = TimesheetViewingStatus.None;
            _messagingService.PopModalPage(this);
        });

        /// <summary>
        /// Changes the Timesheet instance shared with the parent's lists, then stores it through
        /// the seafarer service.
        /// </summary>
        private void UpdateSelectedTimesheetStatus(ValidationStatus validationStatus)
        {
            _parent.SelectedTimesheet.ValidationStatus = validationStatus;
            _seafarerService.UpdateTimesheet(_parent.SelectedTimesheet);
        }

        /// <summary>
        /// Joins the names with a space. Beyond 20 characters it keeps the first initial, a space
        /// and at most 18 characters of the last name, so the result is never over 20. For example,
        /// a 9-letter first name and a 19-letter last name give 29 characters, cut to the initial,
        /// a space and the last name's first 18 characters: 20 in all. A result the signature
        /// pattern rejects becomes empty, so Username then shows the missing-name warning.
        /// </summary>
        private string GetAbbreviatedName(string firstName, string lastName)
        {
            var abbName = firstName + " " + lastName;
            if (abbName.Length > 20)
            {
                abbName = $"{firstName[0]} {(lastName.Length <= 18 ? lastName : lastName.Substring(0, 18))}";
            }

            return Regex.IsMatch(abbName, @"^[\p{L}\s\'\-\,\.]+$") ? abbName : "";
        }
    }
}
