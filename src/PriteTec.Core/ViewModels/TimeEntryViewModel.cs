/*
 * Drives a monthly time-entry screen with three levels: a month strip, a day grid and a reel of
 * time slots for one day. InitializeMonths picks at most three months around an anchor date taken
 * from the seafarer's work histories. Setting SelectedMonth rebuilds the day grid, picks a day and
 * loads its timeline into CurrentTimeline, which in turn rebuilds the slot reel and the totals.
 * Tapping a slot flips it between Work and Rest, rebuilds the work segments from the reel and
 * soft-saves, which rechecks compliance for that day and the next. Changing day, opening NC
 * details, saving from the segment page and closing the page hard-save the loaded day first.
 */
using MvvmHelpers;
using Newtonsoft.Json;
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Core.Commands;
using PriteTec.Core.Exceptions;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ListControlItem = PriteTec.Core.Models.DisplayModels.ListControlItem;

namespace PriteTec.Core.ViewModels
{
    /// <summary>
    /// Hands itself to the segment create/edit page through PushModalPage; that page reads the
    /// date, segments and selected segment from the ISegmentDetailsViewModel members and writes
    /// changes back through UpdateWorkSegments.
    /// </summary>
    public class TimeEntryViewModel : BaseViewModelContent, ISegmentDetailsViewModel, INCsDetail, IClosePage
    {

        private readonly ISeafarerService _seafarerService;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Every today, past and future decision in this class compares against DateNow or Now from
        /// this provider, never against DateTime.Now directly.
        /// </summary>
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly IComplianceService _complianceService;
        private readonly ITimelineService _timelineService;
        /// <summary>
        /// Used only to report failures while the day grid is being built.
        /// </summary>
        private readonly IAppCenterReporterService _appCenterReporterService;
        /// <summary>
        /// Receives a single event per view-model instance, on the first slot edit.
        /// </summary>
        private readonly IAnalyticsService _analyticsService;

        // month
        public event SelectedMonthChangedDelegate SelectedMonthChanged;

        public TimeEntryViewModel(IRealtimeService realtimeService,
            IMessagingService messagingService,
            ITimelineService timelineService,
            ISeafarerService seafarerService,
            ISettingsService settingsService,
            IDateTimeProviderService dateTimeProviderService,
            IComplianceService complianceService,
            IAppCenterReporterService appCenterReporterService,
            IAnalyticsService analyticsService) : base(realtimeService, messagingService)
        {
            this._seafarerService = seafarerService;
            this._settingsService = settingsService;
            this._dateTimeProviderService = dateTimeProviderService;
            this._complianceService = complianceService;
            this._timelineService = timelineService;
            this._appCenterReporterService = appCenterReporterService;
            this._analyticsService = analyticsService;
        }

        /// <summary>
        /// The reel gets the page height minus 135; a 700-high page gives 565. The months are built
        /// while no timeline is loaded, and that also covers the case where no anchor month was
        /// found earlier. Once a timeline is loaded, only the reel is rebuilt, so the current-time
        /// marker follows the clock.
        /// </summary>
        public void Init(double pageHeight)
        {
            HoursHeightRequest = pageHeight - 135;
            if (CurrentTimeline == null)
            {
                InitializeMonths();
            }
            else
            {
                ResetHoursOfDay();
            }
        }

        /// <summary>
        /// Set when an existing segment is opened for editing. It is cleared when adding a segment
        /// and after every hours save.
        /// </summary>
        public TimelineSegment SelectedSegment { get; set; }

        double _hoursHeightRequest;

        public double HoursHeightRequest
        {
            get { return this._hoursHeightRequest; }
            private set => SetProperty(ref this._hoursHeightRequest, value);
        }

        #region Months

        /// <summary>
        /// While this is empty, InitializeDaysOfMonth fails to parse it and does nothing, so
        /// DaysOfMonth stays null.
        /// </summary>
        string _selectedMonth = "";

        ICommand _tapPrevMonthCommand;
        ICommand _tapNextMonthCommand;

        public List<string> Months { get; private set; }

        public string PrevMonth { get; private set; }
        /// <summary>
        /// PrevMonth is empty when there is no earlier month in the strip or that month has no
        /// valid timeline, so the tap then does nothing.
        /// </summary>
        public ICommand TapPrevMonthCommand => _tapPrevMonthCommand ?? (_tapPrevMonthCommand = new AnonymousCommand(() =>
            {
                if (!string.IsNullOrEmpty(PrevMonth))
                {
                    SelectedMonth = PrevMonth;
                }
            }));

        public string NextMonth { get; private set; }

        public ICommand TapNextMonthCommand => _tapNextMonthCommand ?? (_tapNextMonthCommand = new AnonymousCommand(() =>
            {
                if (!string.IsNullOrEmpty(NextMonth))
                {
                    SelectedMonth = NextMonth;
                }
            }));

        /// <summary>
        /// Anchor rule: use today if the seafarer has active sea service now. Otherwise use the
        /// start of the first work history, in list order, that begins after today and no later
        /// than the last day of next month. Otherwise use the day before the end of the first
        /// history that ended between the 1st of last month and today. If none of these matches,
        /// time entry is unavailable.
        /// </summary>
        void InitializeMonths()
        {
            // The default DateTime marks "no anchor found" and is tested further down.
            DateTime activeScheduleDate = new DateTime();

            // months
            Months = new List<string>();

            // active scheudle date
            Seafarer seafarer = _seafarerService.GetSeafarer();

            if (seafarer.HasActiveSeaService(_dateTimeProviderService.DateNow))
            {
                activeScheduleDate = _dateTimeProviderService.DateNow;
            }
            else
            {
                // get last day of next month & first day of last month
                var lastDayNextMonth = _dateTimeProviderService.DateNow.AddMonths(1);
                // Moves to the last day of the following month. For example, any day of a 30-day
                // month followed by a 31-day month lands on the 31st of that next month.
                lastDayNextMonth = new DateTime(lastDayNextMonth.Year, lastDayNextMonth.Month, DateTime.DaysInMonth(lastDayNextMonth.Year, lastDayNextMonth.Month));

                // 1) check next months
                var upcomingWorkHistory = seafarer.WorkHistories.FirstOrDefault(wh => wh.ActiveFrom <= lastDayNextMonth && wh.ActiveFrom > _dateTimeProviderService.DateNow);
                // FirstOrDefault returns the first match in WorkHistories order, which is not
                // necessarily the earliest start.
                if (upcomingWorkHistory != null)
                {
                    activeScheduleDate = upcomingWorkHistory.ActiveFrom;
                }
                else
                {
                    var firstDayLastMonth = _dateTimeProviderService.DateNow.AddMonths(-1);
                    firstDayLastMonth = new DateTime(firstDayLastMonth.Year, firstDayLastMonth.Month, 1);

                    // 2) check last month
                    var endedWorkHistory = seafarer.WorkHistories.FirstOrDefault(wh => wh.ActiveTo >= firstDayLastMonth && wh.ActiveTo <= _dateTimeProviderService.DateNow);
                    if (endedWorkHistory != null)
                    {
                        // Stepping back one day means an ActiveTo on the 1st of a month anchors
                        // the month before it.
                        activeScheduleDate = endedWorkHistory.ActiveTo.AddDays(-1);
                    }
                }
            }

            if (activeScheduleDate != new DateTime())
            {
                //months
                for (var month = activeScheduleDate.AddMonths(-1); month <= activeScheduleDate.AddMonths(1); month = month.AddMonths(1))
                {
                    // The loop adds exactly three entries: the anchor month minus one, the anchor
                    // month and the anchor month plus one. The SelectedMonth setter depends on
                    // this count. The "MMM yyyy" text is parsed back with DateTime.Parse and
                    // TryParse, so both sides depend on the same current culture.
                    Months.Add(month.ToString("MMM yyyy"));
                }

                // Always picks the middle entry. Assigning it starts the whole cascade: days,
                // selected day, timeline and reel.
                SelectedMonth = Months.FirstOrDefault(m => m == activeScheduleDate.ToString("MMM yyyy"));

                // Raised after the cascade, so the cached RegimeName can be computed from the
                // timeline just loaded.
                OnPropertyChanged(nameof(this.RegimeName));
                IsTimeEntryAvailable = true;
            }
            else
            {
                // Months stays empty and no month is selected, so the day grid and reel stay
                // unbuilt.
                IsTimeEntryAvailable = false;
            }
        }

        /// <summary>
        /// The setter ignores the result of SetProperty, so assigning the same month still rebuilds
        /// the days. It runs in this order: rebuild the days, then work out the arrow targets from
        /// the month's position in Months.
        /// </summary>
        public string SelectedMonth
        {
            get { return this._selectedMonth; }
            set
            {
                SetProperty(ref this._selectedMonth, value);

                //days
                InitializeDaysOfMonth();

                //prev month
                var index = Months.IndexOf(SelectedMonth);

                // don't allow user to go back more than 1 month
                PrevMonth = string.Empty;
                // Going back is offered only when the earlier month contains at least one timeline
                // with a valid status.
                if (index > 0)
                {
                    DateTime previousSelectedMonth = DateTime.Parse(Months[index - 1]);
                    if (_timelineService.GetTimelines(new DateTime(previousSelectedMonth.Year, previousSelectedMonth.Month, 1),
                                new DateTime(previousSelectedMonth.Year, previousSelectedMonth.Month, DateTime.DaysInMonth(previousSelectedMonth.Year, previousSelectedMonth.Month)))
                        .Any(d => d.ValidationStatus.IsValid()))
                    {
                        PrevMonth = Months[index - 1];
                    }
                }

                NextMonth = string.Empty;
                // An index below 2 means this is not the last of the three months. The next month
                // must also contain a valid timeline before it is offered.
                if (index < 2)
                {
                    DateTime nextSelectedMonth = DateTime.Parse(Months[index + 1]);
                    if (_timelineService.GetTimelines(new DateTime(nextSelectedMonth.Year, nextSelectedMonth.Month, 1),
                                    new DateTime(nextSelectedMonth.Year, nextSelectedMonth.Month, DateTime.DaysInMonth(nextSelectedMonth.Year, nextSelectedMonth.Month)))
                            .Any(d => d.ValidationStatus.IsValid()))
                    {
                        NextMonth = Months[index + 1];
                    }
                }

                //update bindings
                OnPropertyChanged(nameof(PrevMonth));
                OnPropertyChanged(nameof(NextMonth));
            }
        }
        #endregion Months

        #region DaysOfMonth

        /// <summary>
        /// Builds the grid lazily on first read. It returns null while no month can be parsed.
        /// </summary>
        public ObservableCollection<DayOfMonth> DaysOfMonth
        {
            get
            {
                if (_daysOfMonth == null)
                {
                    InitializeDaysOfMonth();
                }
                return _daysOfMonth;
            }
        }
        ObservableCollection<DayOfMonth> _daysOfMonth;

        /// <summary>
        /// The day whose timeline is currently loaded. OnSelectedDayOfMonth compares against it to
        /// avoid saving and reloading the same day twice.
        /// </summary>
        DayOfMonth _prevSelectedDayOfMonth;

        ICommand _selectedDayOfMonthCommand;

        /// <summary>
        /// Because this is async void, the caller continues as soon as the first await inside
        /// OnSelectedDayOfMonth yields. The SelectedMonth setter can therefore compute the arrows
        /// before the save and load have finished.
        /// </summary>
        async void InitializeDaysOfMonth()
        {
            if (DateTime.TryParse(SelectedMonth, out DateTime selectedMonth))
            {
                try
                {
                    var daysInMonth = DateTime.DaysInMonth(selectedMonth.Year, selectedMonth.Month);
                    var firstDayInPrevMonth = selectedMonth.AddMonths(-1);
                    firstDayInPrevMonth = new DateTime(firstDayInPrevMonth.Year, firstDayInPrevMonth.Month, 1);

                    var firstDayInCurrentMonth = new DateTime(selectedMonth.Year, selectedMonth.Month, 1);
                    var lastDayInCurrentMonth = new DateTime(selectedMonth.Year, selectedMonth.Month, daysInMonth);

                    var timelines = _timelineService.GetTimelines(firstDayInCurrentMonth, lastDayInCurrentMonth);

                    IEnumerable<DayOfMonth> days = Enumerable.Range(1, daysInMonth).Select(day =>
                    {
                        var date = new DateTime(selectedMonth.Year, selectedMonth.Month, day);

                        //if day not from requested timelines it should be not valid
                        var timeline = timelines.FirstOrDefault(x => x.Date == date) ?? Timeline.Create(date, null, null, null, ValidationStatus.NotValid);

                        // isSelectable needs a valid status and at least one entry in NCs.
                        // isPastDate holds only for dates strictly before DateNow, so today is
                        // never editable from the grid. SignedOff and FullyValidated days are
                        // marked locked.
                        var isSelectable = timeline.ValidationStatus.IsValid() && timeline.NCs.Any();
                        var isPastDate = _dateTimeProviderService.DateNow > date;
                        var isEditable = isPastDate && timeline.ValidationStatus.IsValid();
                        var isEnabled = timeline.ValidationStatus.IsValid();
                        var isLocked = timeline.ValidationStatus == ValidationStatus.SignedOff || timeline.ValidationStatus == ValidationStatus.FullyValidated;

                        return new DayOfMonth(date, false, isEnabled, isEditable, isLocked, isSelectable, isPastDate);
                    });

                    // The lazy Select runs once per day here, when the collection copies it.
                    _daysOfMonth = new ObservableCollection<DayOfMonth>(days);

                    OnPropertyChanged(nameof(this.DaysOfMonth));

                    // Cleared so that the day picked below counts as new and no day from the old
                    // grid is un-highlighted.
                    _prevSelectedDayOfMonth = null;
                    // Selection order: today if selectable, else the first selectable future day,
                    // else the last selectable past day. With today on the 10th and selectable
                    // days 3, 5 and 12, the 12th is picked. If no day is selectable,
                    // SelectedDayOfMonth becomes null.
                    var selectedDay = _daysOfMonth.FirstOrDefault(d => d.IsSelectable && d.Date == _dateTimeProviderService.DateNow);
                    if (selectedDay != null)
                    {
                        this.SelectedDayOfMonth = selectedDay;
                    }
                    else
                    {
                        selectedDay = _daysOfMonth.FirstOrDefault(d => d.IsSelectable && d.Date > _dateTimeProviderService.DateNow);

                        if (selectedDay != null)
                        {
                            this.SelectedDayOfMonth = selectedDay;
                        }
                        else
                        {
                            selectedDay = _daysOfMonth.LastOrDefault(d => d.IsSelectable && d.Date < _dateTimeProviderService.DateNow);

                            if (selectedDay != null)
                            {
                                this.SelectedDayOfMonth = selectedDay;
                            }
                            else
                            {
                                this.SelectedDayOfMonth = _daysOfMonth.LastOrDefault(d => d.IsSelectable);
                            }
                        }
                    }
                    // CurrentTimeline still holds the previously loaded day at this point, so it
                    // is saved before the new day replaces it.
                    await OnSelectedDayOfMonth();

                    OnPropertyChanged(nameof(this.SelectedDayOfMonth));
                    SelectedMonthChanged?.Invoke();
                }
                catch (Exception ex)
                {
                    // Any failure in the cascade is reported with the clock, the month text and
                    // the month's timelines serialized as JSON, and is not rethrown. The grid can
                    // be left partly updated.
                    TracingException tracingException = new TracingException("DaysOfMonth", ex);
                    var daysInMonth = DateTime.DaysInMonth(selectedMonth.Year, selectedMonth.Month);

                    var firstDayInCurrentMonth = new DateTime(selectedMonth.Year, selectedMonth.Month, 1);
                    var lastDayInCurrentMonth = new DateTime(selectedMonth.Year, selectedMonth.Month, daysInMonth);

                    var timelines = _timelineService.GetTimelines(firstDayInCurrentMonth, lastDayInCurrentMonth);
                    List<string> dataToAttach = new List<string> {
                    $"Now: {_dateTimeProviderService.Now}",
                    $"SelectedMonth: {SelectedMonth}",
                    $"timelines: {(timelines != null ? JsonConvert.SerializeObject(timelines) : "" )}",
                    };

                    _appCenterReporterService.ReportTrace(tracingException, dataToAttach);
                }
            }
        }

        /// <summary>
        /// The setter raises no change notification; callers raise it explicitly after the timeline
        /// has been loaded.
        /// </summary>
        public DayOfMonth SelectedDayOfMonth { get; private set; }

        public ICommand SelectedDayOfMonthCommand => _selectedDayOfMonthCommand ?? (_selectedDayOfMonthCommand = new AnonymousCommand<DayOfMonth>(async (selectedDayOfMonth) =>
            {
                await OnSelectedDayOfMonthCommand(selectedDayOfMonth);
            }));

        /// <summary>
        /// A null argument keeps the current day. The call then does nothing, because that day is
        /// already loaded.
        /// </summary>
        public async Task OnSelectedDayOfMonthCommand(DayOfMonth selectedDayOfMonth)
        {
            if (selectedDayOfMonth != null)
            {
                this.SelectedDayOfMonth = selectedDayOfMonth;
            }
            await OnSelectedDayOfMonth();
        }

        async Task OnSelectedDayOfMonth()
        {
            // Runs only for a different day. It hard-saves the loaded day, moves the highlight,
            // loads the new day's stored timeline and then rebuilds the reel.
            if (SelectedDayOfMonth != null && SelectedDayOfMonth != _prevSelectedDayOfMonth)
            {
                // BEFORE EVERYTHING SAVE LAST ENTRY
                await SaveTimelineData(false);

                //selectability
                foreach (var day in this.DaysOfMonth)
                {
                    // Restores the old day's look to Selectable or None, based on its own flag.
                    if (_prevSelectedDayOfMonth != null)
                    {
                        if (day.Date == _prevSelectedDayOfMonth.Date)
                        {
                            day.DayOfMonthSelection = day.IsSelectable ? DayOfMonthSelection.Selectable : DayOfMonthSelection.None;
                        }
                    }

                    if (day.Date == this.SelectedDayOfMonth.Date)
                    {
                        day.DayOfMonthSelection = DayOfMonthSelection.Selected;
                    }
                }

                //recorded segment
                var timeline = _timelineService.GetTimeline(this.SelectedDayOfMonth.Date);
                // Assigning CurrentTimeline also recomputes the work and rest totals and the NC
                // labels.
                this.CurrentTimeline = DisplayTimeline.Create(timeline.Date, timeline.WorkSegments, null, timeline.NCs, timeline.Comment, timeline.ValidationStatus);

                // Must be updated before ResetHoursOfDay so that the guard above treats this day
                // as loaded.
                _prevSelectedDayOfMonth = SelectedDayOfMonth;
                ResetHoursOfDay();
                OnPropertyChanged(nameof(this.SelectedDayOfMonth));
            }
        }

        #endregion DaysOfMonth

        #region HoursOfDay

        public ObservableCollection<HourOfDay> HoursOfDay { get; private set; }

        /// <summary>
        /// Builds HoursInADay × HourInterval slots spaced HourIntervalInMinutes apart. For example,
        /// 24 hours with 4 intervals of 15 minutes gives 96 slots at minute offsets 0, 15, … 1425.
        /// A missing or not-valid timeline gives an empty reel.
        /// </summary>
        void ResetHoursOfDay()
        {
            if (CurrentTimeline == null || CurrentTimeline.ValidationStatus.IsNotValid())
            {
                this.HoursOfDay = new ObservableCollection<HourOfDay>();
            }
            else
            {
                var minutesInterval = Enumerable.Range(0, DateTimeProviderService.HoursInADay * _settingsService.HourInterval)
                    .Select(interval => interval * _settingsService.HourIntervalInMinutes);

                var hoursOfDay = minutesInterval.Select(m =>
                {
                    var timeSlot = SelectedDayOfMonth.Date.AddMinutes(m);

                    // A slot is Work when its start lies in a work segment, with the start
                    // inclusive and the end exclusive. Otherwise it is Rest.
                    var workType = CurrentTimeline.WorkSegments.FirstOrDefault(s => s.StartDateTime <= timeSlot && s.EndDateTime > timeSlot)?.WorkType 
                                        ?? WorkType.Rest;

                    var hasNonConformity = CurrentTimeline.NCs?.Any(nc => nc.StartDateTime <= timeSlot && nc.EndDateTime > timeSlot) ?? false;
                    // NC highlighting is shown only on work slots.
                    hasNonConformity = hasNonConformity && workType == WorkType.Work;

                    // For today, the marker goes on the slot containing Now. Both ends are
                    // inclusive, so Now at exactly 10:15 with 15-minute slots marks both the 10:00
                    // and 10:15 slots.
                    if (SelectedDayOfMonth.Date == _dateTimeProviderService.DateNow)
                    {
                        var timeSlotSegmentEndTime = timeSlot.AddMinutes(_settingsService.HourIntervalInMinutes);
                        var isCurrentTime = _dateTimeProviderService.Now >= timeSlot && _dateTimeProviderService.Now <= timeSlotSegmentEndTime;
                        return new HourOfDay(timeSlot.TimeOfDay, workType, this.SelectedDayOfMonth.IsEnabled, isCurrentTime, hasNonConformity);
                    }
                    else
                    {
                        // For other days, the marker goes on the slot holding the start of the
                        // first work segment in list order, or on the midnight slot when there are
                        // no segments.
                        DateTime firstSegmentStartTime = this.CurrentTimeline?.WorkSegments.FirstOrDefault()?.StartDateTime ?? this.SelectedDayOfMonth.Date;
                        var timeSlotSegmentEndTime = timeSlot.AddMinutes(_settingsService.HourIntervalInMinutes);
                        var isCurrentTime = firstSegmentStartTime >= timeSlot && firstSegmentStartTime <= timeSlotSegmentEndTime;
                        return new HourOfDay(timeSlot.TimeOfDay, workType, this.SelectedDayOfMonth.IsEnabled, isCurrentTime, hasNonConformity);
                    }
                });

                this.HoursOfDay = new ObservableCollection<HourOfDay>(hoursOfDay);
                // Passes the timeline's own segment list back, which rebuilds the
                // recorded-segments display from it.
                SetDisplayRecordedSegmentsFull(CurrentTimeline.WorkSegments);

                SelectedMonthChanged?.Invoke();
            }

            // Raised on both branches, so an invalid day clears the reel in the UI.
            OnPropertyChanged(nameof(this.HoursOfDay));
        }

        #endregion HoursOfDay

        #region HourOfDay
        HourOfDay _selectedHourOfDay;

        ICommand _tapHourOfDayCommand;

        public ICommand TapHourOfDayCommand => _tapHourOfDayCommand ?? (_tapHourOfDayCommand = new AnonymousCommand<HourOfDay>(async (selectedHourOfDay) =>
        {
            await OnTapHourOfDayCommand(selectedHourOfDay);
        }));

        /// <summary>
        /// Makes sure the analytics edit event is sent once per view-model instance.
        /// </summary>
        bool _hasEditedHourReel = false;
        public async Task OnTapHourOfDayCommand(HourOfDay selectedHourOfDay)
        {
            if (!IsSelectedDayOfMonthEditableWithAlert())
            {
                return;
            }

            _selectedHourOfDay = selectedHourOfDay;

            // Finds the reel slot with the same time of day. If nothing matches, the tap has no
            // effect.
            var selectedHour = this.HoursOfDay?.FirstOrDefault(x => x.Hour == _selectedHourOfDay?.Hour);
            if (selectedHour != null)
            {
                selectedHour.WorkType = selectedHour.WorkType == WorkType.Rest
                    ? WorkType.Work
                    : WorkType.Rest;

                // The segments are rebuilt entirely from the reel, so after any tap every segment
                // boundary falls on a slot boundary.
                SetDisplayRecordedSegmentsFull(ConvertHoursIntoSegments(HoursOfDay));

                // A soft save writes only if something changed. It then recomputes NCs for this
                // day and the next and refreshes the day and slot NC flags.
                await SaveTimelineData(true);
                OnPropertyChanged(nameof(CurrentTimeline));

                RefreshCurrentTimelineDependencies();

                // hour of day FINAL refresh as on cell save we do updates to non conformity and critical
                OnPropertyChanged(nameof(HoursOfDay));

                if (!_hasEditedHourReel)
                {
                    _hasEditedHourReel = true;
                    var seafarer = _seafarerService.GetSeafarer();
                    _analyticsService.TimeEntryHourReelEdit(seafarer?.FullName);
                }
            }
        }

        /// <summary>
        /// Only days strictly before today are saved. For today, future days or a null timeline,
        /// nothing is written and compliance is not refreshed. The comment is saved first, then the
        /// hours.
        /// </summary>
        public async Task SaveTimelineData(bool isSoftSave)
        {
            if (CurrentTimeline == null || CurrentTimeline.Date >= _dateTimeProviderService.DateNow)
                return;

            await SaveTimelineComment(isSoftSave);
            await SaveTimelineHours(isSoftSave);
        }

        /// <summary>
        /// Compares the in-memory comment with the stored timeline and writes only when they
        /// differ.
        /// </summary>
        async Task SaveTimelineComment(bool isSoftSave)
        {
            var prevTimeline = _timelineService.GetTimeline(CurrentTimeline.Date);
            if (CurrentTimeline.ToTimeline().CommentHasChanged(prevTimeline))
            {
                await _timelineService.SaveTimelineComment(CurrentTimeline.ToTimeline(), isSoftSave);
            }
        }

        /// <summary>
        /// Writes when the segments or the NCs differ from the stored timeline. Compliance is
        /// refreshed and the segment and slot selection are cleared in every case.
        /// </summary>
        async Task SaveTimelineHours(bool isSoftSave)
        {
            var prevTimeline = _timelineService.GetTimeline(CurrentTimeline.Date);
            var scheduleHasChanged = CurrentTimeline.ToTimeline().ScheduleHasChanged(prevTimeline);
            var ncHasChanged = CurrentTimeline.ToTimeline().NonConformitiesHaveChanged(prevTimeline?.NCs);

            if (scheduleHasChanged || ncHasChanged)
            {
                await _timelineService.SaveTimelineHours(new List<Timeline> { CurrentTimeline.ToTimeline() }, isSoftSave);
            }

            await RefreshDisplayComplianceData(isSoftSave);



            SelectedSegment = null;
            _selectedHourOfDay = null;
        }

        /// <summary>
        /// Refresh compliance data for current + +-7 days from currenttimeline date
        /// </summary>
        /// <returns></returns>
        async Task RefreshDisplayComplianceData(bool isSoftSave)
        {
            // The soft branch checks conformity in memory over the 7 stored days before the
            // current day, the edited current day and the stored next day, and sets NCs for the
            // current and next day. The hard branch reads the stored timelines from the current
            // day to 7 days after it and reloads CurrentTimeline from the service.
            List<Timeline> tmpTimelines;

            //refresh nonconformity count
            if (isSoftSave)
            {
                // CHECK COMPLIANCE

                //check compliance for current timeline
                var tmpPrevTimelines = _timelineService.GetTimelines(CurrentTimeline.Date.AddDays(-7), CurrentTimeline.Date.AddDays(-1));
                // The edited, unsaved version of the current day takes part in the check, not its
                // stored copy.
                tmpPrevTimelines.Add(CurrentTimeline.ToTimeline());

                var tomorrow = _timelineService.GetTimeline(CurrentTimeline.Date.AddDays(1));
                tmpPrevTimelines.Add(tomorrow);

                CurrentTimeline.NCs = await _complianceService.CheckForConformity(CurrentTimeline.Date, tmpPrevTimelines);
                // Edits on the current day can create NCs on the next day, so the next day is
                // checked against the same list. Its result is used only for the day-grid flag
                // below.
                tomorrow.NCs = await _complianceService.CheckForConformity(tomorrow.Date, tmpPrevTimelines);

                tmpTimelines = new List<Timeline> { CurrentTimeline.ToTimeline(), tomorrow };
            }
            else
            {
                tmpTimelines = _timelineService.GetTimelines(CurrentTimeline.Date, CurrentTimeline.Date.AddDays(7));



                var timeline = _timelineService.GetTimeline(this.SelectedDayOfMonth.Date);
                // Replaces the in-memory timeline with what the service now holds; the totals and
                // labels refresh through the CurrentTimeline setter.
                this.CurrentTimeline = DisplayTimeline.Create(timeline.Date, timeline.WorkSegments, null, timeline.NCs, timeline.Comment, timeline.ValidationStatus);
            }



            // Only days present in tmpTimelines are updated. For example, the soft path touches
            // just two days and leaves every other grid day's NC flag as it was.
            foreach (var day in this.DaysOfMonth)
            {
                Timeline timeline = tmpTimelines.FirstOrDefault(t => t.Date == day.Date);

                if (timeline != null)
                {
                    // if there were updates in NC positions day would have changed status
                    // try refresh it by current results
                    var hasNonConformity = timeline.NCs.Any();
                    if (day.HasNonConformity != hasNonConformity)
                    {
                        // Flipping a flag that differs is the same as assigning the new value.
                        day.HasNonConformity = !day.HasNonConformity;
                    }
                }
            }

            foreach (var hourOfDay in this.HoursOfDay)
            {
                // Rebuilds each slot's absolute time from its offset on the selected day and
                // applies the same work-only NC rule as ResetHoursOfDay.
                var timeSlot = SelectedDayOfMonth.Date.AddMinutes(hourOfDay.Hour.TotalMinutes);
                var hasNonConformity = CurrentTimeline.NCs?.Any(nc => nc.StartDateTime <= timeSlot && nc.EndDateTime > timeSlot) ?? false;
                hourOfDay.HasNonConformity = hasNonConformity && hourOfDay.WorkType == WorkType.Work;
            }
        }
        #endregion HourOfDay

        #region CurrentTimeline

        DisplayTimeline _currentTimeline;

        /// <summary>
        /// Every assignment, including a reload with equal data, recomputes the totals and raises
        /// the comment and NC label notifications.
        /// </summary>
        public DisplayTimeline CurrentTimeline
        {
            get { return this._currentTimeline; }
            set
            {
                SetProperty(ref this._currentTimeline, value);
                RefreshCurrentTimelineDependencies();
            }
        }

        public List<TimelineSegment> AllSegments
        {
            get { return CurrentTimeline.AllSegments; }
        }

        public List<TimelineSegment> WorkSegments
        {
            get { return CurrentTimeline?.WorkSegments; }
        }

        public string Comment
        {
            get { return CurrentTimeline?.Comment; }
            set
            {
                CurrentTimeline.Comment = value;
                // Each change waits for a soft comment save. Nothing is written when the comment
                // matches the stored one.
                SaveTimelineComment(true).Wait();
            }
        }

        public double DisplayRecordedSegmentsHeight
        {
            get
            {
                // Each recorded segment row is given 50 units; three segments give 150.
                return DisplayRecordedSegmentsFull != null ? 50 * DisplayRecordedSegmentsFull.Count : 0;
            }
        }

        public string AddWorkSegmentIcon
        {
            get
            {
                return "\uF055";
            }
        }

        public string AddWorkSegmentLabel
        {
            get
            {
                return "Add work segment";
            }
        }

        /// <summary>
        /// Invalid or missing timelines show Midnight for both totals. For today, work is the sum
        /// of finished segments plus the elapsed part of the segment running now, and rest is the
        /// time of day minus work. At 14:30 with 08:00–12:00 and 13:00–17:00 this gives 4h + 1h30 =
        /// 5h30 of work and 9h of rest. For other days, rest is Midnight24 minus all work.
        /// </summary>
        void RefreshCurrentTimelineDependencies()
        {
            TimeSpan work, rest;
            if (CurrentTimeline == null || CurrentTimeline.ValidationStatus.IsNotValid())
            {
                work = DateTimeProviderService.Midnight;
                rest = DateTimeProviderService.Midnight;
            }
            else
            {
                if (CurrentTimeline.Date == _dateTimeProviderService.DateNow)
                {
                    work = TimeSpan.FromMinutes(CurrentTimeline.WorkSegments.Where(s => s.EndDateTime <= _dateTimeProviderService.Now)
                                                                .Sum(s => s.Range.TotalMinutes));

                    var currentSegment = CurrentTimeline.WorkSegments.FirstOrDefault(s => s.StartDateTime <= _dateTimeProviderService.Now
                                                                                    && s.EndDateTime > _dateTimeProviderService.Now);
                    if (currentSegment != null)
                    {
                        work += _dateTimeProviderService.Now - currentSegment.StartDateTime;
                    }

                    rest = _dateTimeProviderService.Now.TimeOfDay - work;
                }
                else
                {
                    work = TimeSpan.FromMinutes(CurrentTimeline.WorkSegments.Sum(s => s.Range.TotalMinutes));
                    rest = DateTimeProviderService.Midnight24 - work;
                }
            }

            TotalWork = work.DisplayHourMinuteWithLabel();
            TotalRest = rest.DisplayHourMinuteWithLabel();
            OnPropertyChanged(nameof(Compliance));
            OnPropertyChanged(nameof(Comment));
            OnPropertyChanged(nameof(NonConformitiesCount));
            OnPropertyChanged(nameof(NonConformitiesCountLabel));
            OnPropertyChanged(nameof(NonConformitiesLabel));

        }

        /// <summary>
        /// Reads the stored timeline for the loaded date from the service, not the in-memory edits.
        /// </summary>
        public List<Timeline> Timelines
        {
            get { return _timelineService.GetTimelines(CurrentTimeline.Date, CurrentTimeline.Date); }
        }

        /// <summary>
        /// FILTER: to - Current Time
        /// </summary>
        public DateTime? ToFilter
        {
            get
            {
                return _dateTimeProviderService.Now;
            }
        }

        public string TotalWorkTitle
        {
            get
            {
                return "Work";
            }
        }

        public string TotalRestTitle
        {
            get
            {
                return "Rest";
            }
        }

        string _totalWork;
        string _totalRest;

        public string TotalWork
        {
            get { return this._totalWork; }
            private set => SetProperty(ref this._totalWork, value);
        }

        public string TotalRest
        {
            get { return this._totalRest; }
            private set => SetProperty(ref this._totalRest, value);
        }

        string _regimeName;

        /// <summary>
        /// Computed once, for the date loaded on the first read that finds a timeline, and then
        /// reused for every later day and month.
        /// </summary>
        public string RegimeName
        {
            get
            {
                if (string.IsNullOrEmpty(_regimeName) && CurrentTimeline != null)
                {
                    var tmpRegime = _seafarerService.GetRegime(CurrentTimeline.Date);
                    _regimeName = $"{tmpRegime.GetRegimeName()} {tmpRegime.GetRegimeDescription()}";
                }
                return _regimeName;
            }
        }

        public bool CurrentTimelineIsToday
        {
            get
            {
                return CurrentTimeline.Date == _dateTimeProviderService.DateNow;
            }
        }

        /// <summary>
        /// Merges consecutive work slots into segments by extending any segment whose end equals
        /// the slot's start. With 15-minute slots, work at 08:00, 08:15, 08:30 and 10:00 gives
        /// 08:00–08:45 and 10:00–10:15. Merging needs the slots in ascending order. A work slot at
        /// 23:45 ends at the next day's midnight.
        /// </summary>
        List<TimelineSegment> ConvertHoursIntoSegments(IEnumerable<HourOfDay> hoursOfDay)
        {
            List<TimelineSegment> result = new List<TimelineSegment>();

            foreach (var workHourOfDay in hoursOfDay.Where(h => h.WorkType == WorkType.Work))
            {

                var startTime = workHourOfDay.Hour;
                var endTime = workHourOfDay.Hour.Add(TimeSpan.FromMinutes(_settingsService.HourIntervalInMinutes));

                var existingSegmentIndex = result.FindIndex(s => s.EndTime == workHourOfDay.Hour);
                if (existingSegmentIndex >= 0)
                {
                    result[existingSegmentIndex] = TimelineSegment.CreateWork(result[existingSegmentIndex].StartDateTime, CurrentTimeline.Date.Add(endTime));
                }
                else
                {
                    result.Add(TimelineSegment.CreateWork(CurrentTimeline.Date.Add(startTime), CurrentTimeline.Date.Add(endTime)));
                }
            }

            return result;
        }

        public ObservableCollection<TimelineSegment> DisplayRecordedSegmentsFull { get; protected set; }
        void SetDisplayRecordedSegmentsFull(List<TimelineSegment> recordedSegments)
        {
            // The timeline takes this exact list, so later changes to the list are visible through
            // CurrentTimeline.
            CurrentTimeline.WorkSegments = recordedSegments;

            OnPropertyChanged(nameof(WorkSegmentsList));

            // The display list comes from GetAllSegments over these segments for the loaded date,
            // and its row count drives DisplayRecordedSegmentsHeight.
            DisplayRecordedSegmentsFull = new ObservableCollection<TimelineSegment>(recordedSegments.GetAllSegments(CurrentTimeline.Date));

            OnPropertyChanged(nameof(DisplayRecordedSegmentsFull));
            OnPropertyChanged(nameof(DisplayRecordedSegmentsHeight));
        }
        #endregion CurrentTimeline

        #region WorkSegments
        public List<ListControlItem> WorkSegmentsList
        {
            // One row per work segment shows its start and end times. The trailing icon appears
            // only on editable days. Tapping a row passes the segment to NavigateToEditSegment,
            // which still checks editability.
            get { return CurrentTimeline?.WorkSegments?.Select(x => ListControlItem.CreateAction(null, $"{x.StartTime.DisplayHourMinute()} to {x.EndTime.DisplayHourMinute()}", SelectedDayOfMonth.IsEditable ? "\uF054" : null, x, NavigateToEditSegment))?.ToList(); }
        }
        #endregion WorkSegments

        #region NonConformities

        public int NonConformitiesCount
        {
            // Counts distinct NC types, not entries: three NCs of two types give 2.
            get { return CurrentTimeline?.NCs?.GroupBy(x => x.NonConformityType)?.Count() ?? 0; }
        }

        public string NonConformitiesCountLabel
        {
            get
            {
                // With no NCs the count label is empty and the headline reads Compliant.
                if (NonConformitiesCount > 0)
                {
                    return $"({NonConformitiesCount})";
                }
                else
                {
                    return "";
                }
            }
        }

        public string NonConformitiesLabel
        {
            get
            {
                if (NonConformitiesCount > 0)
                {
                    return "Non-conformities";
                }
                else
                {
                    return "Compliant";
                }
            }
        }
        #endregion NonConformities

        #region Comment
        ICommand _tapDailyCommentCommand;

        /// <summary>
        /// Only shows the alert explaining why the day cannot be edited. When the day is editable,
        /// the tap does nothing further.
        /// </summary>
        public ICommand TapDailyCommentCommand => _tapDailyCommentCommand ?? (_tapDailyCommentCommand = new AnonymousCommand(() =>
        {
            IsSelectedDayOfMonthEditableWithAlert();
        }));

        /// <summary>
        /// Checks run in this order: locked (sign-off) wins over everything, then today, then
        /// future days, then days that are not selectable. The first failing check shows its alert
        /// and returns false.
        /// </summary>
        bool IsSelectedDayOfMonthEditableWithAlert()
        {
            if (this.SelectedDayOfMonth.IsLocked)
            {
                _messagingService.DisplayAlert("Time Entry Locked", "Time entry for this day is locked due to timesheet signoff. To edit hours you would need to revoke your current signature", "Close");
                return false;
            }

            if (!this.SelectedDayOfMonth.IsPastDate && _dateTimeProviderService.DateNow == CurrentTimeline.Date)
            {
                _messagingService.DisplayAlert("Not Editable", "Please use the TODAY section to edit hours for today, and use this section to edit historical records", "Close");
                return false;
            }
            if (!this.SelectedDayOfMonth.IsPastDate && _dateTimeProviderService.DateNow < CurrentTimeline.Date)
            {
                _messagingService.DisplayAlert("Not Editable", "You can edit future days using the web interface, but this is not permitted using the mobile app", "Close");
                return false;
            }
            if (!this.SelectedDayOfMonth.IsSelectable)
            {
                _messagingService.DisplayAlert("Not Editable", "Time entry is not editable for this day", "Close");
                return false;
            }

            return true;
        }

        #endregion Comment

        #region NCsDetail

        ICommand _showNCsDetailsCommand;

        /// <summary>
        /// Does nothing without NCs. Otherwise it hard-saves first, which reloads the timeline from
        /// the service, and then opens the detail page on this view model.
        /// </summary>
        public ICommand ShowNCsDetailsCommand => this._showNCsDetailsCommand ?? (_showNCsDetailsCommand = new AnonymousCommand(async () =>
        {
            if (NonConformitiesCount > 0)
            {
                await SaveTimelineData(false);
                _messagingService.PushModalPage(this, "NC's Detail");
            }

        }));
        #endregion NCsDetail

        #region TimeEntryNotAvailable

        bool _isTimeEntryAvailable;

        /// <summary>
        /// False when InitializeMonths found no anchor month.
        /// </summary>
        public bool IsTimeEntryAvailable
        {
            get { return _isTimeEntryAvailable; }
            private set => SetProperty(ref this._isTimeEntryAvailable, value);
        }

        public string TimeEntryNotAvailableText
        {
            get { return "Time Entry is not available at the moment"; }
        }
        #endregion



        #region ISegmentDetailsViewModel implementation

        public DateTime SegmentDetailsDate
        {
            get { return CurrentTimeline?.Date ?? new DateTime(); }
        }

        public List<TimelineSegment> SegmentDetailsWorkSegments
        {
            get { return CurrentTimeline?.WorkSegments; }
        }

        /// <summary>
        /// Always null for this screen.
        /// </summary>
        public OpenSegment SegmentDetailsOpenSegment
        {
            get { return null; }
        }

        public TimelineSegment SegmentDetailsSelectedSegment
        {
            get { return SelectedSegment; }
        }

        /// <summary>
        /// Takes the segments from the segment page, hard-saves them (past days only), then
        /// recomputes the totals and rebuilds the reel from the resulting timeline.
        /// </summary>
        public async Task UpdateWorkSegments(List<TimelineSegment> workSegments)
        {
            SetDisplayRecordedSegmentsFull(workSegments);

            await SaveTimelineData(false);
            OnPropertyChanged(nameof(CurrentTimeline));

            RefreshCurrentTimelineDependencies();
            ResetHoursOfDay();
        }
        #endregion ISegmentDetailsViewModel implementation

        #region AddWorkSegment

        ICommand _addWorkSegmentCommand;

        /// <summary>
        /// Clears SelectedSegment so the page opens in create mode. Unlike editing, no editability
        /// check is made before the page opens.
        /// </summary>
        public ICommand AddWorkSegmentCommand => _addWorkSegmentCommand ?? (_addWorkSegmentCommand = new AnonymousCommand(() =>
            {
                SelectedSegment = null;
                _messagingService.PushModalPage(this, "Create Segment");
            }));

        /// <summary>
        /// A new delegate is returned on each read. It opens the edit page only if the day passes
        /// the editability checks, and stores the tapped segment first.
        /// </summary>
        public Action<object> NavigateToEditSegment
        {
            get
            {
                return (data) =>
                {
                    if (IsSelectedDayOfMonthEditableWithAlert())
                    {
                        SelectedSegment = (TimelineSegment)data;
                        _messagingService.PushModalPage(this, "Edit Segment");
                    }
                };
            }
        }

        #endregion AddWorkSegment

        #region IClosePage

        /// <summary>
        /// Hard-saves the loaded day before the base closing logic decides whether the page may
        /// close.
        /// </summary>
        public override async Task<bool> OnClosing()
        {
            await SaveTimelineData(false);
            return await base.OnClosing();

        }
        #endregion IClosePage
    }
}
