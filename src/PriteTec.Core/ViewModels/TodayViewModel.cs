/*
 * Drives a screen that shows the current day's recorded hours, the running clock of the open
 * segment, rest-hour checks and a compliance forecast. Init loads today's timeline from the
 * timeline service and works out the open segment. It then builds the displayed work segments and
 * fills the clock timeline, running time and compliance fields; off-board users get explanatory
 * text instead. RefreshAnimation is meant to be called repeatedly and spreads its refresh work
 * across the seconds and quarter-hours of the running time. UpdateWorkSegments takes edits back
 * from the segment page, saves them per logging mode, recomputes compliance and recalculates
 * notifications. The palette, compliance state, rest-check results and regime are held in fields
 * that the computed properties read, so Init must run before the refresh methods, which
 * dereference TodaysTimeline.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Core.Commands;
using PriteTec.Core.Exceptions;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Services;
using PriteTec.Core.Services.UserPrompts.Handlers;
using PriteTec.Sync.Model;
using Timeline = PriteTec.Core.Models.DataModels.Timeline;

namespace PriteTec.Core.ViewModels
{
    /// <summary>
    /// Pushes itself as the view model of its modal pages, so the SegmentDetails members, Timelines
    /// and ToFilter near the end are what those pages read.
    /// </summary>
    public class TodayViewModel : BaseViewModelContent, ISegmentDetailsViewModel, INCsDetail, IClosePage
    {
        private readonly IComplianceService _complianceService;
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly ISettingsService _settingsService;
        private readonly ISeafarerService _seafarerService;
        private readonly ITimelineService _timelineService;
        private readonly IAppCenterReporterService _appCenterReporterService;
        private readonly INotificationService _notificationService;
        private readonly ISyncOverdueHandler _syncOverdueHandler;
        private readonly IPendingTimesheetSignoffHandler _pendingTimesheetSignoffHandler;
        private readonly INotificationsHandler _notificationsHandler;
        /// <summary>
        /// Named palette passed to Init; every color getter checks ContainsKey and falls back to
        /// Color.Black, so an empty dictionary gives black everywhere.
        /// </summary>
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        /// <summary>
        /// Left at its default until RefreshComplianceData runs; the default makes
        /// RecordedComplianceTitle read "CALCULATING COMPLIANCE" and hides the rest-check grid.
        /// </summary>
        private ComplianceState _complianceState;
        /// <summary>
        /// Null until the first RefreshComplianceData; the rest-check getters return null, empty
        /// text or black while it is null.
        /// </summary>
        private RestCheckResults _restCheckResults;
        /// <summary>
        /// Loaded once, from the date of the first timeline assigned to TodaysTimeline, and not
        /// reloaded afterwards.
        /// </summary>
        private DatedRegime _regime;
        private bool _isActiveSeaService;
        private string _todayNotAvailableText;
        private string _todayNotAvailableDescription;
        private bool _isLockedTimeline;
        private string _displayOpenSegmentRunningTime;
        private DisplayTimeline _todaysTimeline;
        private string _complianceCheckDescription;
        private DisplayTimeline _clocksTimeline;
        private DateTime _predictionResult;
        private CompliancePrediction _compliancePrediction;
        private OpenSegment _openSegment;
        private ICommand _switchWorkModeCommand;
        /// <summary>
        /// Guards RefreshAnimation against overlapping runs while an awaited compliance refresh is
        /// still in progress.
        /// </summary>
        private bool _isRefreshingAnimation;
        /// <summary>
        /// Guards the clock timeline rebuild in RefreshTimelineData against re-entry.
        /// </summary>
        private bool _isRefreshing;

        /// <summary>
        /// Only stores services and reads the seafarer once to decide IsActiveSeaService for
        /// today's date; loading happens in Init.
        /// </summary>
        public TodayViewModel(IRealtimeService realtimeService, IMessagingService messagingService, INotificationService notificationService, 
                              ITimelineService timelineService, IComplianceService complianceService, IDateTimeProviderService dateTimeProviderService, 
                              ISettingsService settingsService, ISeafarerService seafarerService, IAppCenterReporterService appCenterReporterService, 
                              ISyncOverdueHandler syncOverdueHandler, IPendingTimesheetSignoffHandler pendingTimesheetSignoffHandler, INotificationsHandler notificationsHandler) : base(realtimeService, messagingService)
        {
            _complianceService = complianceService;
            _dateTimeProviderService = dateTimeProviderService;
            _settingsService = settingsService;
            _seafarerService = seafarerService;
            _timelineService = timelineService;
            _appCenterReporterService = appCenterReporterService;
            _notificationService = notificationService;
            _syncOverdueHandler = syncOverdueHandler;
            _pendingTimesheetSignoffHandler = pendingTimesheetSignoffHandler;
            _notificationsHandler = notificationsHandler;
            var seafarer = _seafarerService.GetSeafarer();
            IsActiveSeaService = seafarer.HasActiveSeaService(_dateTimeProviderService.DateNow);
            // Gives the clock view a default timeline to bind to before Init has built the real
            // one.
            ClocksTimeline = DisplayTimeline.Default();
        }

        /// <summary>
        /// Returns at once if OpenSegment is already set, so only the first call loads data and
        /// applies the palette; later calls do nothing.
        /// </summary>
        public async Task Init(Dictionary<string, Color> colors)
        {
            if (OpenSegment != null)
                return;

            if (IsActiveSeaService)
            {
                try
                {
                    _colors = colors;

                    // DisplayLoggingMode is computed from settings, so it is raised explicitly for
                    // the view to re-read it.
                    OnPropertyChanged(nameof(DisplayLoggingMode));

                    var todaysTimeline = _timelineService.GetTimeline(_dateTimeProviderService.DateNow);
                    // The open segment found here decides where recorded segments are cut off and
                    // whether an open-ended work segment is appended.
                    OpenSegment = _timelineService.CalculateOpenSegment(todaysTimeline);

                    List<TimelineSegment> workSegments;

                    // Auto mode compares full date-times: recorded segments ending by the open
                    // segment's start are kept. Open work then runs to the midnight ending today.
                    // Example: open work from 14:00 keeps 08:00-12:00 and adds 14:00 to midnight.
                    if (_settingsService.LoggingMode == "Auto")
                    {
                        workSegments = todaysTimeline.WorkSegments.Where(s => s.EndDateTime <= OpenSegment.StartOnToday).ToList();

                        if (OpenSegment.WorkType == "Work")
                            workSegments.Add(TimelineSegment.CreateWork(OpenSegment.StartOnToday, OpenSegment.StartOnToday.Date.AddDays(1)));
                    }
                    else
                    {
                        // Manual mode compares time of day only, so a segment ending at or before
                        // the open start's clock time is kept whatever its date.
                        workSegments = todaysTimeline.WorkSegments.Where(s => s.EndTime <= OpenSegment.StartOnToday.TimeOfDay).ToList();

                        // A recorded segment straddling the open start is cut at it. Example:
                        // recorded 13:00-16:00 with open start 14:00 adds 13:00-14:00.
                        var itemInProgress = todaysTimeline.WorkSegments.FirstOrDefault(s => s.StartTime < OpenSegment.StartOnToday.TimeOfDay && s.EndTime > OpenSegment.StartOnToday.TimeOfDay);
                        if (itemInProgress != null && itemInProgress.StartTime < OpenSegment.StartOnToday.TimeOfDay)
                            workSegments.Add(TimelineSegment.CreateWork(itemInProgress.StartDateTime, OpenSegment.StartOnToday));

                        // Here the appended open work ends at the midnight after the timeline's
                        // own date rather than the open start's date.
                        if (OpenSegment.WorkType == "Work")
                            workSegments.Add(TimelineSegment.CreateWork(OpenSegment.StartOnToday, todaysTimeline.Date.AddDays(1)));
                    }

                    // No scheduled segments are passed, so the displayed timeline holds only the
                    // recorded and open segments built above.
                    TodaysTimeline = DisplayTimeline.Create(todaysTimeline.Date, workSegments.GetValidatedRecordedSegments(), null, todaysTimeline.NCs, todaysTimeline.Comment, todaysTimeline.ValidationStatus);
                    // A signed-off or fully validated day is locked, which hides the editable
                    // timeline through IsTodaysTimelineVisible.
                    IsLockedTimeline = TodaysTimeline?.ValidationStatus == ValidationStatus.SignedOff || TodaysTimeline?.ValidationStatus == ValidationStatus.FullyValidated;

                    // Order matters: TodaysTimeline and OpenSegment must both be set before these,
                    // as all three read them.
                    RefreshTimelineData();
                    RefreshOpenSegment();
                    await RefreshComplianceData();
                }
                catch (Exception e)
                {
                    var error = new TracingException($"TodayPage.{nameof(Init)}", e);
                    var todaysTimeline = _timelineService.GetTimeline(_dateTimeProviderService.DateNow);
                    var traces = new List<string>
                    {
                        $"Now: {_dateTimeProviderService.Now}",
                        $"todaysTimeline: {(todaysTimeline != null ? Newtonsoft.Json.JsonConvert.SerializeObject(todaysTimeline) : "null")}",
                    };
                    _appCenterReporterService.ReportTrace(error, traces);
                }
            }
            else
            {
                // Takes the first work history in list order whose ActiveFrom is after today; the
                // list is not sorted here.
                var upcomingWorkHistory = _seafarerService.GetSeafarer().WorkHistories.FirstOrDefault(wh => wh.ActiveFrom > _dateTimeProviderService.DateNow);
                if (upcomingWorkHistory != null)
                {
                    TodayNotAvailableText = "Your next Sea Service Assignment is scheduled to start on " + upcomingWorkHistory.ActiveFrom.DisplayDayMonth(false);
                    TodayNotAvailableDescription = "Please contact your Crew Manager if you need to onboard before that date.";
                }
                else
                {
                    TodayNotAvailableText = "No Active Sea Service Assignment for today";
                    TodayNotAvailableDescription = "This app is in off-board mode. You can view and edit your unsigned past hours, or you can rejoin a vessel using the Join Vessel menu item.";
                }
            }

            // Depends on both IsActiveSeaService and IsLockedTimeline, so it is raised once after
            // either branch.
            OnPropertyChanged(nameof(IsTodaysTimelineVisible));

            // Runs in both the on-board and off-board paths, after loading.
            await NotifyUserPrompts();
        }

        public bool IsTodaysTimelineVisible => IsActiveSeaService && !IsLockedTimeline;

        public bool IsActiveSeaService
        {
            get => _isActiveSeaService;
            set => SetProperty(ref _isActiveSeaService, value);
        }

        public string TodayNotAvailableText
        {
            get => _todayNotAvailableText;
            set => SetProperty(ref _todayNotAvailableText, value);
        }

        public string TodayNotAvailableDescription
        {
            get => _todayNotAvailableDescription;
            set => SetProperty(ref _todayNotAvailableDescription, value);
        }

        public bool IsLockedTimeline
        {
            get => _isLockedTimeline;
            set => SetProperty(ref _isLockedTimeline, value);
        }

        public string IsLockedTimelineLabel => "Time entry for this day is locked due to timesheet signoff";

        public string PageTitle => $"TODAY - {_dateTimeProviderService.DateNow.DisplayDayShortMonth(true)}";
        /// <summary>
        /// Any setting other than "Manual" is shown as Auto, on two lines.
        /// </summary>
        public string DisplayLoggingMode => $"{(_settingsService.LoggingMode == "Manual" ? "Manual" : "Auto")}{Environment.NewLine}Logging";

        public string DisplayOpenSegmentWorkType
        {
            // Before the open segment starts the text counts down, such as "WORK STARTS IN"; once
            // started it reads RESTING or WORKING. Any type other than "Rest" is treated as work.
            get
            {
                if (OpenSegment == null)
                    return null;

                return IsSwitchButtonVisible
                     ? (OpenSegment.WorkType == "Rest" ? "RESTING" : "WORKING").ToUpper()
                     : ((OpenSegment.WorkType == "Rest" ? "Rest" : "Work").ToUpper() + " STARTS IN");
            }
        }

        /// <summary>
        /// Negative while the open segment begins in the future, which is how the page tells an
        /// upcoming segment from a running one.
        /// </summary>
        private TimeSpan OpenSegmentRunningTime => OpenSegment == null ? default : _dateTimeProviderService.Now - OpenSegment.Start;

        public string DisplayOpenSegmentRunningTime
        {
            // Written only by RefreshOpenSegment, which formats OpenSegmentRunningTime.
            get => _displayOpenSegmentRunningTime;
            set => SetProperty(ref _displayOpenSegmentRunningTime, value);
        }

        public string DisplayWorkRestButtonText => OpenSegment == null ? null : OpenSegment.WorkType == "Rest" ? "Start Work" : "Stop Work";

        /// <summary>
        /// Rest uses the palette's LightGray and work its Blue; a missing key or no open segment
        /// gives black.
        /// </summary>
        public Color DisplayColor
        {
            get
            {
                if (OpenSegment == null)
                    return Color.Black;

                if (OpenSegment.WorkType == "Rest" && _colors.ContainsKey("LightGray"))
                    return _colors["LightGray"];

                if (OpenSegment.WorkType == "Work" && _colors.ContainsKey("Blue"))
                    return _colors["Blue"];

                return Color.Black;
            }
        }

        /// <summary>
        /// True from the exact start moment onward; with no open segment the running time is zero,
        /// so this is also true.
        /// </summary>
        public bool IsSwitchButtonVisible => OpenSegmentRunningTime >= TimeSpan.FromHours(0);

        public DisplayTimeline TodaysTimeline
        {
            get => _todaysTimeline;
            // Besides storing the value, loads the regime on first use and raises the title,
            // description and comment that derive from the timeline.
            set
            {
                SetProperty(ref _todaysTimeline, value);

                if (_regime == null)
                    _regime = _seafarerService.GetRegime(_todaysTimeline.Date);

                OnPropertyChanged(nameof(Comment));
                OnPropertyChanged(nameof(ComplianceCheckTitle));
                OnPropertyChanged(nameof(ComplianceCheckDescription));
                OnPropertyChanged(nameof(IsComplianceCheckDescriptionVisible));
            }
        }

        /// <summary>
        /// Relies on _regime, which the TodaysTimeline setter loads, so it must not be read before
        /// a timeline is assigned.
        /// </summary>
        public string ComplianceCheckTitle => $"Compliance Check - {_regime.GetRegimeName()}";

        public string ComplianceCheckDescription
        {
            get
            {
                // Caches the first non-empty regime description; an empty one is fetched again on
                // each read.
                if (string.IsNullOrEmpty(_complianceCheckDescription))
                    _complianceCheckDescription = _regime.GetRegimeDescription();

                return _complianceCheckDescription;
            }
        }

        public bool IsComplianceCheckDescriptionVisible => !string.IsNullOrEmpty(ComplianceCheckDescription);

        public string WorkSegmentsLabel => "Hours worked today";

        /// <summary>
        /// Ended segments, or one ending exactly at the open start, show as a start-to-end range.
        /// The segment starting at the open start shows "Working since" or "Starts at" depending on
        /// whether it has begun, and any other future segment is dropped. An empty timeline shows a
        /// single "No Work Recorded Today" label.
        /// </summary>
        public List<ListControlItem> WorkSegmentsList =>
            (TodaysTimeline?.WorkSegments?.ToList() ?? new List<TimelineSegment>()) is List<TimelineSegment> workSegments && workSegments.Any()
                ? workSegments
                    .ConvertAll(s =>
                    {
                        string item = default;
                        if (s.EndDateTime <= _dateTimeProviderService.Now || s.EndDateTime == OpenSegment.StartOnToday)
                            item = $"{s.StartTime.DisplayHourMinute()} to {s.EndTime.DisplayHourMinute()}";
                        else if (s.StartDateTime == OpenSegment.StartOnToday)
                            item = s.StartDateTime <= _dateTimeProviderService.Now
                                ? $"Working since {s.StartTime.DisplayHourMinute()}"
                                : $"Starts at {s.StartTime.DisplayHourMinute()}";

                        if (!string.IsNullOrEmpty(item))
                            return ListControlItem.CreateAction(null, item, "\uF054", s, NavigateToEditSegment);

                        return null;
                    })
                    .Where(i => i != null)
                    .ToList()
                : new List<ListControlItem>
                {
                    ListControlItem.CreateLabel(null, "No Work Recorded Today", "DarkGray")
                };

        public DisplayTimeline ClocksTimeline
        {
            get => _clocksTimeline;
            set => SetProperty(ref _clocksTimeline, value);
        }

        public DateTime PredictionResult
        {
            get => _predictionResult;
            // Builds a CompliancePrediction only for a time on today's date or under 18 hours
            // ahead. Example: at 20:00, 10:00 tomorrow is 14 hours ahead and kept, while 16:00
            // tomorrow is 20 hours ahead and gives null.
            set
            {
                SetProperty(ref _predictionResult, value);
                // Copies _complianceState as it is now, so callers set the state before assigning
                // PredictionResult.
                CompliancePrediction = _predictionResult.Date == _dateTimeProviderService.DateNow || _predictionResult < _dateTimeProviderService.Now.AddHours(18)
                    ? new CompliancePrediction
                    {
                        PredictionResult = _predictionResult,
                        ComplianceState = _complianceState
                    }
                    : null;
            }
        }

        public CompliancePrediction CompliancePrediction
        {
            get => _compliancePrediction;
            set => SetProperty(ref _compliancePrediction, value);
        }

        public OpenSegment OpenSegment
        {
            get => _openSegment;
            // Raises the open-segment display properties, including WorkSegmentsList, since they
            // all derive from this value.
            private set
            {
                SetProperty(ref _openSegment, value);
                RefreshOpenSegmentDetails();
            }
        }

        public Color ComplianceColor
        {
            get
            {
                // Green for compliant, red for non-compliant and orange while resting but
                // non-compliant, each only if the palette has that key.
                if (_complianceState == ComplianceState.Compliant && _colors.ContainsKey("Green"))
                    return _colors["Green"];
                if (_complianceState == ComplianceState.NonCompliant && _colors.ContainsKey("Red"))
                    return _colors["Red"];
                if (_complianceState == ComplianceState.NonCompliantButResting && _colors.ContainsKey("Orange"))
                    return _colors["Orange"];

                return Color.Black;
            }
        }

        public string ComplianceIcon =>
            _complianceState == ComplianceState.Compliant ? "\uF00C" :
            _complianceState == ComplianceState.NonCompliant ? "\uF06A" :
            _complianceState == ComplianceState.NonCompliantButResting ? "\uF071" :
            "";

        /// <summary>
        /// Shown only once a compliance state has been calculated.
        /// </summary>
        public bool RestCheckGridIsVisible => _complianceState != default(ComplianceState);

        public string RecordedComplianceTitle
        {
            get
            {
                // NonCompliantButResting falls into the last branch along with Compliant.
                if (_complianceState == default(ComplianceState))
                    return "CALCULATING COMPLIANCE";
                else if (_complianceState == ComplianceState.NonCompliant)
                    return "NON-COMPLIANT";
                else
                    return "COMPLIANT";
            }
        }

        public string RecordedComplianceDetails
        {
            get
            {
                // DateTime.MaxValue stands for no forecast time, giving the fallback text. Any
                // forecast not on today's date is labelled "Tomorrow". Example: non-compliant with
                // a forecast of 06:30 the next day reads "You should rest until 06:30 Tomorrow".
                if (_complianceState == ComplianceState.NonCompliant || _complianceState == ComplianceState.NonCompliantButResting)
                {
                    if (PredictionResult != DateTime.MaxValue)
                    {
                        var dayPointers = PredictionResult.Date == _dateTimeProviderService.DateNow
                            ? "Today"
                            : "Tomorrow";

                        return $"You should rest until {PredictionResult.ToString("HH\\:mm")} {dayPointers}";
                    }

                    return "Consider Rest";
                }
                else if (_complianceState == ComplianceState.Compliant)
                {
                    if (PredictionResult != DateTime.MaxValue)
                    {
                        var dayPointers = PredictionResult.Date == _dateTimeProviderService.DateNow
                            ? "Today"
                            : "Tomorrow";

                        return $"You can work until {PredictionResult.ToString("HH\\:mm")} {dayPointers}";
                    }

                    return "No expected new NC's for today";
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// One decimal place, so 9.5 hours of rest reads "9.5h"; the decimal separator follows the
        /// current culture.
        /// </summary>
        public string RestCheck24h => _restCheckResults == null ? null : $"{_restCheckResults.RestCheck24h:N1}h";

        public string RestCheck7d => _restCheckResults == null ? null : $"{_restCheckResults.RestCheck7d:N1}h";

        public Color RestCheck24hColor
        {
            get
            {
                if (_restCheckResults == null)
                    return Color.Black;

                // Ten hours of rest in 24 hours is the threshold, matching RestCheck24hLabel and
                // the check in RefreshComplianceData.
                if (_restCheckResults.RestCheck24h < 10 && _colors.ContainsKey("Red"))
                    return _colors["Red"];
                if (_restCheckResults.RestCheck24h >= 10 && _colors.ContainsKey("Green"))
                    return _colors["Green"];

                return Color.Black;
            }
        }

        public Color RestCheck7dColor
        {
            get
            {
                if (_restCheckResults == null)
                    return Color.Black;

                // Seventy-seven hours of rest over seven days is the threshold, matching
                // RestCheck7dLabel and RefreshComplianceData.
                if (_restCheckResults.RestCheck7d < 77 && _colors.ContainsKey("Red"))
                    return _colors["Red"];
                if (_restCheckResults.RestCheck7d >= 77 && _colors.ContainsKey("Green"))
                    return _colors["Green"];

                return Color.Black;
            }
        }

        /// <summary>
        /// The icon also depends on the palette holding Red or Green, so without those keys it
        /// stays empty even when results exist.
        /// </summary>
        public string RestCheck24hIcon =>
            _restCheckResults == null ? "" :
            _restCheckResults.RestCheck24h < 10 && _colors.ContainsKey("Red") ? "\uF06A" :
            _restCheckResults.RestCheck24h >= 10 && _colors.ContainsKey("Green") ? "\uF00C" :
            "";

        public string RestCheck7dIcon =>
            _restCheckResults == null ? "" :
            _restCheckResults.RestCheck7d < 77 && _colors.ContainsKey("Red") ? "\uF06A" :
            _restCheckResults.RestCheck7d >= 77 && _colors.ContainsKey("Green") ? "\uF00C" :
            "";

        public string RestCheck24hLabel => "Rest in the past 24 hours (min 10h)";
        public string RestCheck7dLabel => "Rest in the past 7 days (min 77h)";

        public string Comment
        {
            get => TodaysTimeline?.Comment;
            // Writes into the displayed timeline and blocks until a soft save of the comment
            // finishes.
            set
            {
	            TodaysTimeline.Comment = value;
                SaveTimelineComment(true).Wait();
            }
        }

        /// <summary>
        /// Set when a segment row is tapped and cleared after UpdateWorkSegments, so the edit page
        /// knows which segment it opened for.
        /// </summary>
        public TimelineSegment SelectedSegment { get; set; }

        private async Task SaveTimelineComment(bool isSoftSave)
        {
            // Read before the try block so it can be compared with the edited comment and logged
            // if saving fails.
            var original = _timelineService.GetTimeline(_dateTimeProviderService.DateNow);

            try
            {
                var timeline = TodaysTimeline.ToTimeline();
                // Saves only when the comment differs from the stored one, so unchanged comments
                // cost no write.
                if (timeline.CommentHasChanged(original))
                    await _timelineService.SaveTimelineComment(timeline, isSoftSave);
            }
            catch (Exception e)
            {
                var error = new TracingException($"{nameof(SaveTimelineComment)}", e);
                var traces = new List<string>
                {
                    $"DateNow: {_dateTimeProviderService.DateNow}",
                    $"original: {(original != null ? Newtonsoft.Json.JsonConvert.SerializeObject(original) : null)}",
                    $"TodaysTimeline: {(TodaysTimeline != null ? Newtonsoft.Json.JsonConvert.SerializeObject(TodaysTimeline) : null)}"
                };
                _appCenterReporterService.ReportTrace(error, traces);
            }
        }

        /// <summary>
        /// Makes a non-soft comment save on close, but only on board, since TodaysTimeline is built
        /// only in that path.
        /// </summary>
        public override async Task<bool> OnClosing()
        {
            if (IsActiveSeaService)
                await SaveTimelineComment(false);

            return await base.OnClosing();
        }

        /// <summary>
        /// Created once on first access. Taps are ignored while the open segment's start time of
        /// day is still later than now, so an upcoming segment cannot be switched.
        /// </summary>
        public ICommand SwitchWorkModeCommand =>
            _switchWorkModeCommand ?? (_switchWorkModeCommand = new AnonymousCommand(() =>
            {
                if (OpenSegment.StartOnToday.TimeOfDay > _dateTimeProviderService.TimeNow)
                    return;

                _messagingService.PushModalPage(this, "Switch Open Timeline Segment");
            }));

        private void RefreshOpenSegment()
        {
            if (OpenSegment == null) return;

            // Blank at 99 hours or more, e.g. 100 hours shows nothing; a negative countdown is
            // under 99 hours and is shown.
            DisplayOpenSegmentRunningTime = OpenSegmentRunningTime < TimeSpan.FromHours(99) ? OpenSegmentRunningTime.DisplayHourMinuteSecond() : string.Empty;
        }

        /// <summary>
        /// Spreads work by the seconds part of the running time. Second 0 reloads compliance and
        /// the timeline and checks for a new day; second 2 redraws rest-check and compliance
        /// fields; second 4 redraws NC day counts. Compliance work runs only at quarter-hour marks.
        /// </summary>
        public async Task RefreshAnimation()
        {
            if (_isRefreshingAnimation) return;
            _isRefreshingAnimation = true;

            try
            {
                RefreshOpenSegment();

                // Seconds is the 0 to 59 component, not total seconds, so each branch matches once
                // per minute when called every second.
                if (OpenSegmentRunningTime.Seconds == 0)
                {
                    if (IsPossibleComplianceChange())
                        await RefreshComplianceData();

                    RefreshTimelineData();
                    RefreshIfNewDay();
                }
                else if (OpenSegmentRunningTime.Seconds == 2)
                {
                    if (IsPossibleComplianceChange())
                    {
                        RefreshVisualRestCheckDetails();
                        RefreshVisualComplianceDetails();
                    }
                }
                else if (OpenSegmentRunningTime.Seconds == 4)
                {
                    if (IsPossibleComplianceChange())
                        RefreshVisualNonConformityDates();
                }
            }
            finally
            {
                _isRefreshingAnimation = false;
            }
        }

        public string NonConformitiesLabel => "Non-Conformities";

        /// <summary>
        /// Null until RefreshVisualNonConformityDates first runs.
        /// </summary>
        public List<ListControlItem> NonConformityDetails { get; private set; }

        private void RefreshVisualNonConformityDates()
        {
            // Both windows include today: AddDays(-6) spans seven days and AddDays(-29) thirty.
            // Example: on the 10th the seven-day window is the 4th to the 10th.
            var last7DaysStart = _dateTimeProviderService.DateNow.AddDays(-6);
            var last30DaysStart = _dateTimeProviderService.DateNow.AddDays(-29);
            // Counts distinct OccurredOn values among NCs that have started by now, so several NCs
            // on one day count once.
            var ncDaysInLast7Days = _timelineService.GetTimelines(last7DaysStart, _dateTimeProviderService.DateNow).Where(t => t.NCs != null).SelectMany(t => t.NCs).Where(nc => nc.StartDateTime <= _dateTimeProviderService.Now).Select(nc => nc.OccurredOn).Distinct().Count();
            var ncDaysInLast30Days = _timelineService.GetTimelines(last30DaysStart, _dateTimeProviderService.DateNow).Where(t => t.NCs != null).SelectMany(t => t.NCs).Where(nc => nc.StartDateTime <= _dateTimeProviderService.Now).Select(nc => nc.OccurredOn).Distinct().Count();

            var detailsLabel1 = $"NC days in the last 7 days ({ncDaysInLast7Days}):";
            var detailsLabel2 = $"NC days in the last 30 days ({ncDaysInLast30Days}):";

            var startItemPosition1 = 0;
            string arrow1 = null;
            string color1;
            // With NCs the row gets red color, an arrow and a look-back of 6 days as its data;
            // with none it is green with data 0, which NavigateToNCsDetail ignores.
            if (ncDaysInLast7Days > 0)
            {
                arrow1 = "\uF054";
                color1 = "Red";
                startItemPosition1 = 6;
            }
            else
                color1 = "Green";

            var startItemPosition2 = 0;
            string arrow2 = null;
            string color2;
            if (ncDaysInLast30Days > 0)
            {
                arrow2 = "\uF054";
                color2 = "Red";
                // Twenty-nine matches the thirty-day window start, so the detail page covers the
                // same days that were counted.
                startItemPosition2 = 29;
            }
            else
                color2 = "Green";

            NonConformityDetails = new List<ListControlItem>
            {
                ListControlItem.CreateAction(null, detailsLabel1, arrow1, color1, startItemPosition1, NavigateToNCsDetail),
                ListControlItem.CreateAction(null, detailsLabel2, arrow2, color2, startItemPosition2, NavigateToNCsDetail)
            };

            OnPropertyChanged(nameof(NonConformityDetails));
        }

        /// <summary>
        /// Uses the tapped row's data as days to look back; 0 does nothing. Example: 6 loads
        /// timelines from six days ago through today into Timelines before pushing the detail page
        /// that reads them.
        /// </summary>
        private Action<object> NavigateToNCsDetail => data =>
        {
            var position = Convert.ToInt32(data);
            if (position > 0)
            {
                var fromFilter = _dateTimeProviderService.DateNow.AddDays(-position);
                var toFilter = _dateTimeProviderService.DateNow;
                Timelines = _timelineService.GetTimelines(fromFilter, toFilter);

                _messagingService.PushModalPage(this, "NC's Detail");
            }
        };

        /// <summary>
        /// Quarter-hour marks of the running time's minutes component. Example: 2h15m matches and
        /// 2h16m does not.
        /// </summary>
        private bool IsPossibleComplianceChange()
        {
            return OpenSegmentRunningTime.Minutes == 0 || OpenSegmentRunningTime.Minutes == 15 || OpenSegmentRunningTime.Minutes == 30 || OpenSegmentRunningTime.Minutes == 45;
        }

        /// <summary>
        /// Reloads the page when the time of day is less than one second past
        /// DateTimeProviderService.Midnight, which lets a new day's data load.
        /// </summary>
        private void RefreshIfNewDay()
        {
            if (_dateTimeProviderService.TimeNow - DateTimeProviderService.Midnight < TimeSpan.FromSeconds(1))
                _messagingService.ReloadCurrentPage(this);
        }

        /// <summary>
        /// Raises display properties first, then rebuilds the clock timeline from recorded work,
        /// scheduled segments and NCs; TodaysTimeline must already be set.
        /// </summary>
        private void RefreshTimelineData()
        {
            RefreshOpenSegmentDetails();
            RefreshVisualRestCheckDetails();

            if (_isRefreshing) return;
            _isRefreshing = true;

            ClocksTimeline = DisplayTimeline.Create(TodaysTimeline.Date, TodaysTimeline.WorkSegments, _seafarerService.GetScheduledSegments(TodaysTimeline.Date).GetAllSegments(TodaysTimeline.Date), TodaysTimeline.NCs, null, TodaysTimeline.ValidationStatus);

            _isRefreshing = false;
        }

        /// <summary>
        /// Only raises change notifications; each property recomputes its value when the view reads
        /// it.
        /// </summary>
        private void RefreshOpenSegmentDetails()
        {
            OnPropertyChanged(nameof(WorkSegmentsList));
            OnPropertyChanged(nameof(IsSwitchButtonVisible));
            OnPropertyChanged(nameof(DisplayOpenSegmentRunningTime));
            OnPropertyChanged(nameof(DisplayOpenSegmentWorkType));
            OnPropertyChanged(nameof(DisplayWorkRestButtonText));
            OnPropertyChanged(nameof(DisplayColor));
        }

        private void RefreshVisualRestCheckDetails()
        {
            OnPropertyChanged(nameof(RestCheck24h));
            OnPropertyChanged(nameof(RestCheck7d));
            OnPropertyChanged(nameof(RestCheck24hColor));
            OnPropertyChanged(nameof(RestCheck7dColor));
            OnPropertyChanged(nameof(RestCheck24hIcon));
            OnPropertyChanged(nameof(RestCheck7dIcon));
        }

        private void RefreshVisualComplianceDetails()
        {
            // Rebuilt here too, so NCs that RefreshComplianceData writes into TodaysTimeline reach
            // the clock view.
            ClocksTimeline = DisplayTimeline.Create(TodaysTimeline.Date, TodaysTimeline.WorkSegments, _seafarerService.GetScheduledSegments(TodaysTimeline.Date).GetAllSegments(TodaysTimeline.Date), TodaysTimeline.NCs, null, TodaysTimeline.ValidationStatus);

            OnPropertyChanged(nameof(RestCheckGridIsVisible));
            OnPropertyChanged(nameof(RecordedComplianceTitle));
            OnPropertyChanged(nameof(RecordedComplianceDetails));
            OnPropertyChanged(nameof(ComplianceColor));
            OnPropertyChanged(nameof(ComplianceIcon));
        }

        private async Task Save()
        {
            // Only the exact string "Auto" selects auto saving; any other value saves as manual.
            if (_settingsService.LoggingMode == "Auto")
                await SaveAuto();
            else
                await SaveManual();
        }

        /// <summary>
        /// Writes today, and tomorrow when the open segment runs past midnight. Example: open work
        /// 22:00 to 02:00 gives today 22:00 to midnight and tomorrow midnight to 02:00 plus
        /// scheduled segments from 02:00.
        /// </summary>
        private async Task SaveAuto()
        {
            List<Timeline> timelines = new List<Timeline>();

            var firstDay = _dateTimeProviderService.DateNow;
            var secondDay = firstDay.AddDays(1);
            var firstDayScheduledSegments = _seafarerService.GetScheduledSegments(firstDay);
            var secondDayScheduledSegments = _seafarerService.GetScheduledSegments(secondDay);
            // Recorded segments after the open start are dropped and replaced by the open segment
            // and scheduled ones below.
            var firstDayWorkSegments = TodaysTimeline.WorkSegments.Where(s => s.EndDateTime <= OpenSegment.StartOnToday).ToList();
            var to = secondDay;

            // When the open segment ends before midnight, the open work is capped at its end.
            // Scheduled segments starting at or after that end fill the rest of today.
            if (OpenSegment.End < secondDay)
            {
                to = OpenSegment.End;
                firstDayWorkSegments.AddRange(firstDayScheduledSegments.Where(s => s.StartDateTime >= OpenSegment.End));
            }

            if (OpenSegment.WorkType == "Work")
                firstDayWorkSegments.Add(TimelineSegment.CreateWork(OpenSegment.StartOnToday, to));

            // Sorted because scheduled and open segments were appended after the recorded ones.
            timelines.Add(Timeline.Create(firstDay, firstDayWorkSegments.OrderBy(s => s.StartDateTime).ToList(), null, null, Models.Enums.ValidationStatus.NotUsed));

            // An open segment ending exactly at midnight writes no second day.
            if (OpenSegment.End > secondDay)
            {
                var otherWorkSegments = new List<TimelineSegment>();

                if (OpenSegment.WorkType == "Work")
                    otherWorkSegments.Add(TimelineSegment.CreateWork(secondDay, OpenSegment.End));

                otherWorkSegments.AddRange(secondDayScheduledSegments.Where(s => s.StartDateTime >= OpenSegment.End));

                timelines.Add(Timeline.Create(secondDay, otherWorkSegments, null, null, Models.Enums.ValidationStatus.NotUsed));
            }

            if (timelines.Any())
            {
                var ordered = timelines.OrderBy(x => x.Date).ToList();
                await _timelineService.SaveTimelineHours(ordered);
            }
        }

        /// <summary>
        /// Writes 32 timelines: today, tomorrow, then offsets 2 through 31, which Range(2, 30)
        /// produces, each with null work segments.
        /// </summary>
        private async Task SaveManual()
        {
            var timelines = Enumerable.Range(2, 30).Select(d => Timeline.Create(TodaysTimeline.Date.AddDays(d), null, null, null, Models.Enums.ValidationStatus.NotUsed)).ToList();

            {
                var date = TodaysTimeline.Date;

                var workSegments = new List<TimelineSegment>();

                // Recorded segments are kept only if the open segment starts on this date,
                // compared by time of day. Otherwise today is written with no segments.
                if (date == OpenSegment.StartOnToday.Date)
                {
                    workSegments.AddRange(TodaysTimeline.WorkSegments.Where(s => s.EndTime <= OpenSegment.StartOnToday.TimeOfDay));

                    if (OpenSegment.WorkType == "Work")
                        workSegments.Add(TimelineSegment.CreateWork(OpenSegment.StartOnToday, OpenSegment.StartOnToday.Date.AddDays(1)));
                }
                // The insert positions do not matter for order, since the list is sorted by date
                // before saving.
                timelines.Insert(0, Timeline.Create(date, workSegments, null, null, Models.Enums.ValidationStatus.NotUsed));
            }

            {
                var date = TodaysTimeline.Date.AddDays(1);

                var workSegments = new List<TimelineSegment>();

                // Tomorrow gets a full day of work only when open work ends exactly at the
                // midnight after tomorrow.
                if (date.AddDays(1) == OpenSegment.End && OpenSegment.WorkType == "Work")
                    workSegments.Add(TimelineSegment.CreateWork(date, date.AddDays(1)));

                timelines.Insert(1, Timeline.Create(date, workSegments, null, null, Models.Enums.ValidationStatus.NotUsed));
            }

            if (timelines.Any())
            {
                var ordered = timelines.OrderBy(x => x.Date).ToList();
                await _timelineService.SaveTimelineHours(ordered);
            }
        }

        /// <summary>
        /// Skips when there is no open segment. It rebuilds the started NCs, runs the rest check,
        /// picks a compliance state and prediction, then redraws the dependent fields.
        /// </summary>
        private async Task RefreshComplianceData()
        {
            if (OpenSegment == null) return;

            var ncs = new List<NC>();
            // NCs come from the stored timeline, not the displayed one, and are then written into
            // TodaysTimeline.
            var recordedTimeline = _timelineService.GetTimeline(TodaysTimeline.Date);

            var hasOngoingNC = false;

            // NCs not started yet are skipped; one still running is copied with its end cut to
            // now, so the stored NC object is left unchanged.
            foreach (var nc in recordedTimeline.NCs.Where(x => x.StartDateTime <= _dateTimeProviderService.Now))
            {
                if (nc.EndDateTime <= _dateTimeProviderService.Now)
                    ncs.Add(nc);
                else
                {
                    ncs.Add(new NC
                    {
                        OccurredOn = nc.OccurredOn,
                        StartDateTime = nc.StartDateTime,
                        EndDateTime = _dateTimeProviderService.Now,
                        Fatal = nc.Fatal,
                        ZenlelinExceptionCandidate = nc.ZenlelinExceptionCandidate,
                        MinTotalSevenDayException = nc.MinTotalSevenDayException,
                        NonConformityType = nc.NonConformityType
                    });

                    hasOngoingNC = true;
                }
            }

            TodaysTimeline.NCs = ncs;

            // Before the open segment starts, the type comes from whichever segment in AllSegments
            // covers now; First throws if none does.
            var currentOpenSegmentType = _dateTimeProviderService.Now > OpenSegment.StartOnToday
                ? OpenSegment.WorkType
                : TodaysTimeline.AllSegments.First(x => x.StartDateTime <= _dateTimeProviderService.Now && x.EndDateTime > _dateTimeProviderService.Now).WorkType;

            // The forecast methods receive every stored timeline, from DateTime.MinValue to
            // DateTime.MaxValue.
            var timelines = _timelineService.GetTimelines(DateTime.MinValue, DateTime.MaxValue);

            // Rest checks use today plus the seven days before it, from Date minus 7 to Date minus
            // 1.
            var restCheckTimelines = _timelineService.GetTimelines(TodaysTimeline.Date.AddDays(-7), TodaysTimeline.Date.AddDays(-1));
            _restCheckResults = _complianceService.RestCheck(TodaysTimeline.ToTimeline(), restCheckTimelines);

            // Earliest time to look for a new NC: rounded now minus the setting's interval, raised
            // to the open work's start if later. Example: interval 60 at 15:00 gives 14:00, and
            // work open since 14:30 gives 14:30.
            DateTime minFilterToCheck = _dateTimeProviderService.NowRounded.AddMinutes(-_settingsService.HourIntervalInMinutes);
            if (OpenSegment.WorkType == "Work" && OpenSegment.Start > minFilterToCheck)
                minFilterToCheck = OpenSegment.Start;

            // Resting below either threshold gives NonCompliantButResting and a forecast of the
            // next conformity. Working with an ongoing NC gives NonCompliant; every other case is
            // compliant and forecasts the next NC.
            if (currentOpenSegmentType == "Rest")
            {
                if (_restCheckResults.RestCheck24h < 10 || _restCheckResults.RestCheck7d < 77)
                {
                    // The state is set before PredictionResult because that setter copies the
                    // current state into CompliancePrediction.
                    _complianceState = ComplianceState.NonCompliantButResting;
                    PredictionResult = await _complianceService.CheckForNextConformity(timelines);
                }
                else
                {
                    _complianceState = ComplianceState.Compliant;
                    PredictionResult = await _complianceService.CheckForNextNonConformity(timelines, minFilterToCheck);
                }
            }
            else if (hasOngoingNC)
            {
                _complianceState = ComplianceState.NonCompliant;
                PredictionResult = await _complianceService.CheckForNextConformity(timelines);
            }
            else
            {
                _complianceState = ComplianceState.Compliant;
                PredictionResult = await _complianceService.CheckForNextNonConformity(timelines, minFilterToCheck);
            }

            RefreshVisualRestCheckDetails();
            RefreshVisualComplianceDetails();
            RefreshVisualNonConformityDates();
        }
        
        /// <summary>
        /// Runs the three prompt receivers in the order listed; any exception is reported rather
        /// than thrown, so Init does not fail on prompts.
        /// </summary>
        private async Task NotifyUserPrompts()
        {
            try
            {
                var handler = new UserPromptHandler(new IUserPromptReceiver[]
                {
                    _notificationsHandler,
                    _syncOverdueHandler,
                    _pendingTimesheetSignoffHandler
                });

                await handler.Handle(new UserPromptNotificationFlow());
            }
            catch (Exception e)
            {
                _appCenterReporterService.ReportException(e);
            }
        }

        /// <summary>
        /// Read by the segment edit page that SwitchWorkModeCommand and NavigateToEditSegment push
        /// with this instance.
        /// </summary>
        public DateTime SegmentDetailsDate => TodaysTimeline?.Date ?? default;
        public List<TimelineSegment> SegmentDetailsWorkSegments => TodaysTimeline?.WorkSegments;
        public OpenSegment SegmentDetailsOpenSegment => OpenSegment;
        public TimelineSegment SegmentDetailsSelectedSegment => SelectedSegment;

        /// <summary>
        /// Called with the edited segments. The open segment is recomputed from them before Save,
        /// since both save paths cut and extend segments around it.
        /// </summary>
        public async Task UpdateWorkSegments(List<TimelineSegment> workSegments)
        {
            TodaysTimeline.WorkSegments = workSegments;
            OpenSegment = _timelineService.CalculateOpenSegment(TodaysTimeline.ToTimeline());

            // Saving comes before the compliance refresh, so its reads from the timeline service
            // come after the edited hours are written.
            await Save();
            await RefreshComplianceData();

            SelectedSegment = null;

            // TodaysTimeline was changed in place, not reassigned, so its change is raised by
            // hand.
            OnPropertyChanged(nameof(TodaysTimeline));
            RefreshTimelineData();
            RefreshVisualRestCheckDetails();
            RefreshVisualComplianceDetails();
            RefreshVisualNonConformityDates();

            // Notifications are recalculated from today through two days ahead, using the new open
            // segment and prediction.
            var timelines = _timelineService.GetTimelines(_dateTimeProviderService.DateNow, _dateTimeProviderService.DateNow.AddDays(2));

            _notificationService.RecalculateNotifications(timelines, OpenSegment, PredictionResult);
        }

        private Action<object> NavigateToEditSegment => data =>
        {
            // Stores the tapped segment before pushing the page, so SegmentDetailsSelectedSegment
            // is set when the page reads it.
            SelectedSegment = (TimelineSegment)data;
            _messagingService.PushModalPage(this, "Edit Segment");
        };

        /// <summary>
        /// Filled by NavigateToNCsDetail just before the NC detail page is pushed.
        /// </summary>
        public List<Timeline> Timelines { get; private set; }

        public DateTime? ToFilter => _dateTimeProviderService.Now;
    }
}
