/*
 * Backs a modal that lets the user end the currently open work or rest segment at a chosen time of
 * day. Init must be called with the day's segment details view model first: it sets the labels and
 * builds the list of selectable times, which is built differently when the logging mode setting is
 * "Manual". SwitchCommand runs OnSwitchOpenSegmentCommand, which rebuilds the day's segment list
 * around the chosen time and validates it. It then hands the list back to the day view model,
 * records an analytics event and closes the modal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PriteTec.Core.Commands;

using PriteTec.Core.Services;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;

namespace PriteTec.Core.ViewModels
{
    public class SwitchOpenSegmentViewModel : BaseViewModelModal
    {
        private readonly ISeafarerService _seafarerService;
        private readonly ISettingsService _settingsService;
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly IAnalyticsService _analyticsService;

        private ISegmentDetailsViewModel _todayVM;
        /// <summary>
        /// Captured once, at construction, from the rounded current time. Init compares it with the
        /// selectable times so the picker can start on it.
        /// </summary>
        private readonly TimeSpan _now;

        public SwitchOpenSegmentViewModel(
            IMessagingService messagingService,
            ISeafarerService seafarerService,
            ISettingsService settingsService,
            IDateTimeProviderService dateTimeProviderService,
            IAnalyticsService analyticsService) : base(messagingService)
        {
            _seafarerService = seafarerService;
            _settingsService = settingsService;
            _dateTimeProviderService = dateTimeProviderService;
            _analyticsService = analyticsService;
            _now = _dateTimeProviderService.NowRounded.TimeOfDay;
        }

        /// <summary>
        /// Must run before Times, IsTimesVisible or SwitchCommand are used, because they read
        /// _todayVM or Times, which stay null until then.
        /// </summary>
        public void Init(ISegmentDetailsViewModel todayVM)
        {
            _todayVM = todayVM;
            // Only the exact value "Rest" gives the start-work wording; any other work type gets
            // the stop-work wording.
            TimesText = _todayVM.SegmentDetailsOpenSegment.WorkType == "Rest"
                    ? "Start Work at"
                    : "Stop Work at";

            SwitchButtonText = _todayVM.SegmentDetailsOpenSegment.WorkType == "Rest"
                    ? "Start Work"
                    : "Stop Work";

            if (_settingsService.LoggingMode == "Manual")
                InitLoggingManual();
            else
                InitLoggingAuto();

            // Here the test is the reverse: only "Work" gives "Work started at". The hh\:mm format
            // shows hours and minutes only, for example 07:30.
            OpenSegmentStartTime = (_todayVM.SegmentDetailsOpenSegment.WorkType == "Work" ? "Work started at" : "Rest started at")
                + " " + string.Format("{0:hh\\:mm}", _todayVM.SegmentDetailsOpenSegment.Start.TimeOfDay);

            // The date is filled in only when the open segment began before today. Otherwise it is
            // null, so the view can leave it out.
            OpenSegmentStartDate = _todayVM.SegmentDetailsOpenSegment.Start.Date < _dateTimeProviderService.DateNow ?
                "on " + _todayVM.SegmentDetailsOpenSegment.Start.DisplayDayMonth(false) :
                null;
        }

        private void InitLoggingAuto()
        {
            var openSegmentStart = _todayVM.SegmentDetailsOpenSegment.StartOnToday.TimeOfDay;

            var tomorrow = _dateTimeProviderService.DateNow.AddDays(1);
            // An end on or after tomorrow's midnight becomes Midnight24, so the range stays inside
            // today. TimeOfDay of such a date would otherwise read as 00:00.
            var openSegmentEnd =
            _todayVM.SegmentDetailsOpenSegment.End >= tomorrow
            ? DateTimeProviderService.Midnight24
            : _todayVM.SegmentDetailsOpenSegment.End.TimeOfDay;

            // True when the open segment is Rest, that is, when the switch will start work.
            var isWork = _todayVM.SegmentDetailsOpenSegment.WorkType == "Rest";

            Times = openSegmentStart.CalculateTimeRange(
                openSegmentEnd, _dateTimeProviderService.NowRounded.TimeOfDay, isWork, false, _settingsService.HourInterval);

            OnPropertyChanged(nameof(Times));
            OnPropertyChanged(nameof(IsTimesVisible));

            // Picks _now if the list holds it, otherwise the first entry. On an empty list
            // FirstOrDefault yields TimeSpan.Zero.
            SelectedTime = Times.Any(t => t == _now) ? Times.FirstOrDefault(t => t == _now) : Times.FirstOrDefault();
        }

        private void InitLoggingManual()
        {
            var openSegmentStart = _todayVM.SegmentDetailsOpenSegment.StartOnToday.TimeOfDay;

            // In manual mode the range always runs to Midnight24, and the two flags are true
            // whatever the open segment's type.
            Times = openSegmentStart.CalculateTimeRange(
                DateTimeProviderService.Midnight24, _dateTimeProviderService.NowRounded.TimeOfDay, true, true, _settingsService.HourInterval);

            OnPropertyChanged(nameof(Times));
            OnPropertyChanged(nameof(IsTimesVisible));

            // Unlike the auto path, First throws on an empty list.
            SelectedTime = Times.Any(t => t == _now) ? Times.FirstOrDefault(t => t == _now) : Times.First();
        }

        public List<TimeSpan> Times { get; set; }

        private TimeSpan _selectedTime;
        public TimeSpan SelectedTime
        {
            get => _selectedTime;
            set => SetProperty(ref _selectedTime, value);
        }

        private string _openSegmentStartTime;
        public string OpenSegmentStartTime
        {
            get => _openSegmentStartTime;
            private set => SetProperty(ref _openSegmentStartTime, value);
        }

        private string _openSegmentStartDate;
        public string OpenSegmentStartDate
        {
            get => _openSegmentStartDate;
            private set => SetProperty(ref _openSegmentStartDate, value);
        }

        private string _timesText;
        public string TimesText
        {
            get => _timesText;
            private set => SetProperty(ref _timesText, value);
        }

        /// <summary>
        /// Reads Times directly, so it throws if queried before Init.
        /// </summary>
        public bool IsTimesVisible => Times.Any();

        private string _switchButtonText;
        public string SwitchButtonText
        {
            get => _switchButtonText;
            private set => SetProperty(ref _switchButtonText, value);
        }

        private ICommand _switchCommand;
        /// <summary>
        /// Created on first access and cached, so the view always binds to the same command
        /// instance.
        /// </summary>
        public ICommand SwitchCommand =>
            _switchCommand ?? (_switchCommand = new AnonymousCommand(
                async () => await OnSwitchOpenSegmentCommand(), null));
        /// <summary>
        /// Fixed identifiers the view can use to find these controls.
        /// </summary>
        public string SelectedTimePickerAutomationId => "SelectedTimePicker";
        public string SubmitButtonAutomationId => "SubmitButton";

        public async Task OnSwitchOpenSegmentCommand()
        {
            // The chosen time of day is placed on today's date; for example, 14:30 becomes today
            // at 14:30.
            var selectedDateTime = _dateTimeProviderService.DateNow.Add(SelectedTime);

            List<TimelineSegment> allsegments = new List<TimelineSegment>();

            // segments up to open segment
            if (_settingsService.LoggingMode == "Manual")
            {
                // Keeps only recorded segments ending at or before the open segment's start today.
                // The open segment is then re-added with the chosen time as its new boundary: as
                // work up to it, or as work from it to tomorrow's midnight.
                allsegments = _todayVM.SegmentDetailsWorkSegments
                                     .Where(s => s.EndDateTime <= _todayVM.SegmentDetailsOpenSegment.StartOnToday)
                                     .ToList();

                // open segment
                if (_todayVM.SegmentDetailsOpenSegment.WorkType == "Work")
                    allsegments.Add(TimelineSegment.CreateWork(
                        _todayVM.SegmentDetailsOpenSegment.StartOnToday, selectedDateTime));
                else
                    allsegments.Add(TimelineSegment.CreateWork(
                        selectedDateTime, _dateTimeProviderService.DateNow.AddDays(1)));
            }
            else
            {
                // Auto mode fetches today's scheduled segments to supply what follows the switch.
                var schSegs = _seafarerService.GetScheduledSegments(
                    _dateTimeProviderService.DateNow).GetAllSegments(_dateTimeProviderService.DateNow);
                // segments up to open segment
                allsegments = _todayVM.SegmentDetailsWorkSegments
                                     .Where(s => s.EndDateTime <= _todayVM.SegmentDetailsOpenSegment.StartOnToday)
                                     .ToList();

                // open segment
                if (_todayVM.SegmentDetailsOpenSegment.WorkType == "Work")
                {
                    allsegments.Add(TimelineSegment.CreateWork(
                        _todayVM.SegmentDetailsOpenSegment.StartOnToday, selectedDateTime));
                }
                else
                {
                    // Takes the later of now and the chosen time. The scheduled segment covering
                    // that moment gives the end of the new work segment; for example, chosen 13:00
                    // with now 13:20 looks up the segment that contains 13:20.
                    var maxTime = _dateTimeProviderService.Now > selectedDateTime
                                    ? _dateTimeProviderService.Now : selectedDateTime;
                    var nextFromScheduled = schSegs.FirstOrDefault(s => s.StartDateTime <= maxTime && s.EndDateTime > maxTime);
                    allsegments.Add(TimelineSegment.CreateWork(selectedDateTime, nextFromScheduled.EndDateTime));
                }

                // Appends the scheduled segments that start at or after the chosen time, after the
                // new work segment.
                allsegments.AddRange(schSegs.Where(s => s.StartDateTime >= selectedDateTime));
            }

            // The assembled list, in either mode, passes through this step before it is stored.
            var validated = allsegments.GetValidatedRecordedSegments();

            // Awaited so the modal stays open until the day view model has taken the new segments.
            await _todayVM.UpdateWorkSegments(validated);

            var newWorkType = _todayVM.SegmentDetailsOpenSegment.WorkType == "Work" ? "Rest" : "Work";
            // Logs the chosen time and the type opposite to the open segment's work type, as read
            // after the update.
            _analyticsService.SwitchWorkMode(SelectedTime, newWorkType);
            // Closing comes last, after the update and the analytics call.
            _messagingService.PopModalPage(this);
        }
    }
}
