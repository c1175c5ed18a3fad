/*
 * Edits a seafarer's repeating weekly schedule for the week that starts next Monday. Init builds
 * seven day timelines from the seafarer service, and the user toggles hour slots or pushes modal
 * pages that call back into this same instance. Every edit path writes the selected day's work
 * segments first, then runs CalculateCompliance across all seven days, then
 * ResetHoursOfDay(false), then RefreshDayDetails, so that slot flags and lists read fresh NCs.
 * Init must run before any other member, because nearly all of them dereference SelectedDayOfWeek.
 * Saving needs a schedule with no NCs and a confirmed watchkeeper set-up, and then stores the
 * schedule locally and sends it through the sync service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmHelpers;
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Core.Commands;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Services;

namespace PriteTec.Core.ViewModels
{
    /// <summary>
    /// Passes itself to each modal page it pushes (edit or create segment, NC details, copy
    /// schedule, watchkeeper details), so those pages work on this instance's SchedulesByDayOfWeek
    /// and selected day.
    /// </summary>
    public class ChangeScheduleViewModel : BaseViewModelModal, ISegmentDetailsViewModel, INCsDetail, ICopySchedule, IWatchkeeperDetails
    {
        private readonly ISeafarerService _seafarerService;
        private readonly ISettingsService _settingsService;
        private readonly IComplianceService _complianceService;
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly ISyncService _syncService;

        private bool _isEditModeAvailable;

        private ScheduleByDayOfWeek _selectedDayOfWeek;
        private List<HourOfDay> _hoursOfDay;
        private ICommand _tapHourOfDayCommand;

        private string _totalWork;
        private string _totalRest;
        private List<ListControlItem> _workSegmentsList;

        private List<ListControlItem> _editActionsList;

        private List<ListControlItem> _watchkeeperDetailsList;

        private ICommand _startChangeScheduleCommand;
        private ICommand _changeScheduleCommand;
        private ICommand _backCommand;

        /// <summary>
        /// Stays false until ValidateWatchkeeperDetails runs, and OnChangeScheduleCommand refuses
        /// to save until then, even if the loaded flags were already correct.
        /// </summary>
        private bool _isWatchkeeperValidated;

        public event SelectedDayChangedDelegate SelectedDayChanged;

        public ChangeScheduleViewModel(IMessagingService messagingService, ISeafarerService seafarerService, IComplianceService complianceService, ISettingsService settingsService, IDateTimeProviderService dateTimeProviderService, ISyncService syncService) : base(messagingService)
        {
            _seafarerService = seafarerService;
            _settingsService = settingsService;
            _complianceService = complianceService;
            _dateTimeProviderService = dateTimeProviderService;
            _syncService = syncService;
        }

        /// <summary>
        /// Each of the seven day columns gets a seventh of the width less 6, so a width of 700
        /// gives 700 / 7 - 6 = 94 per column.
        /// </summary>
        public void Init(double width)
        {
            var widthOfSchedules = width / 7 - 6d;

            // Offsets start at 1, so today is never chosen: on a Wednesday this picks the date 5
            // days ahead, and on a Monday it picks the Monday 7 days ahead.
            var nextMonday = Enumerable.Range(1, 7).Select(x => _dateTimeProviderService.DateNow.AddDays(x)).First(x => x.DayOfWeek == DayOfWeek.Monday);

            // Days are built in Monday to Sunday order, so First() is always Monday, which the
            // save path uses as the schedule's start date.
            SchedulesByDayOfWeek = new List<ScheduleByDayOfWeek>()
            {
                new ScheduleByDayOfWeek(Timeline.Create(nextMonday, _seafarerService.GetScheduledSegments(nextMonday), null, null, Models.Enums.ValidationStatus.NotUsed), widthOfSchedules),
                new ScheduleByDayOfWeek(Timeline.Create(nextMonday.AddDays(1), _seafarerService.GetScheduledSegments(nextMonday.AddDays(1)), null, null, Models.Enums.ValidationStatus.NotUsed), widthOfSchedules),
                new ScheduleByDayOfWeek(Timeline.Create(nextMonday.AddDays(2), _seafarerService.GetScheduledSegments(nextMonday.AddDays(2)), null, null, Models.Enums.ValidationStatus.NotUsed), widthOfSchedules),
                new ScheduleByDayOfWeek(Timeline.Create(nextMonday.AddDays(3), _seafarerService.GetScheduledSegments(nextMonday.AddDays(3)), null, null, Models.Enums.ValidationStatus.NotUsed), widthOfSchedules),
                new ScheduleByDayOfWeek(Timeline.Create(nextMonday.AddDays(4), _seafarerService.GetScheduledSegments(nextMonday.AddDays(4)), null, null, Models.Enums.ValidationStatus.NotUsed), widthOfSchedules),
                new ScheduleByDayOfWeek(Timeline.Create(nextMonday.AddDays(5), _seafarerService.GetScheduledSegments(nextMonday.AddDays(5)), null, null, Models.Enums.ValidationStatus.NotUsed), widthOfSchedules),
                new ScheduleByDayOfWeek(Timeline.Create(nextMonday.AddDays(6), _seafarerService.GetScheduledSegments(nextMonday.AddDays(6)), null, null, Models.Enums.ValidationStatus.NotUsed), widthOfSchedules),
            };
            // Calls the helper rather than the property setter, so HoursOfDay and the lists are
            // built without raising a change for SelectedDayOfWeek itself.
            SetSelectedDayOfWeek(SchedulesByDayOfWeek.First());

            var schedule = _seafarerService.GetSchedule(nextMonday);
            // Missing flags on the stored schedule fall back to false.
            Watchkeeper = schedule.Watchkeeper ?? false;
            NwkHoursMayVary = schedule.NwkHoursMayVary ?? false;
            // Starts as a red, unconfirmed entry, and ValidateWatchkeeperDetails later replaces it
            // with a green one.
            WatchkeeperDetailsList = new List<ListControlItem>() { ListControlItem.CreateAction("\uF21A", "Watchkeeper (Click to confirm)", "\uF06A", "Red", null, WatchkeeperDetailsAction), };
        }

        public string HeaderText => "Change Schedule";

        public bool IsEditModeAvailable
        {
            get => _isEditModeAvailable;
            private set => this.SetProperty(ref _isEditModeAvailable, value);
        }

        public List<ScheduleByDayOfWeek> SchedulesByDayOfWeek { get; private set; }

        public ScheduleByDayOfWeek SelectedDayOfWeek
        {
            get => _selectedDayOfWeek;
            set
            {
                SetSelectedDayOfWeek(value);
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Moves the IsSelected flag from the old day to the new one, rebuilds the whole slot list
        /// because the day changed, refreshes the lists and totals, then raises SelectedDayChanged.
        /// A null argument throws when its IsSelected is set.
        /// </summary>
        private void SetSelectedDayOfWeek(ScheduleByDayOfWeek selectedDayOfWeek)
        {
            if (SelectedDayOfWeek != null)
            {
                SelectedDayOfWeek.IsSelected = false;
            }
            
            selectedDayOfWeek.IsSelected = true;
            _selectedDayOfWeek = selectedDayOfWeek;

            ResetHoursOfDay(true);
            RefreshDayDetails();
            SelectedDayChanged?.Invoke();
        }

        public List<HourOfDay> HoursOfDay
        {
            get => _hoursOfDay;
            private set => SetProperty(ref _hoursOfDay, value);
        }

        /// <summary>
        /// With true, a new HourOfDay list is built for the day. With false, the existing HourOfDay
        /// objects are updated in place, so the list instance stays the same after edits on the
        /// same day.
        /// </summary>
        private void ResetHoursOfDay(bool dayHasChanged)
        {
            if (dayHasChanged)
            {
                // Slot count is HourInterval times HoursInADay, and slot i starts at i times
                // HourIntervalInMinutes. For example, if those are 2, 24 and 30, there are 48
                // slots starting at 0, 30, up to 1410 minutes.
                var interval = Enumerable.Range(0, _settingsService.HourInterval * DateTimeProviderService.HoursInADay);

                HoursOfDay = interval.Select(i => i * _settingsService.HourIntervalInMinutes).Select(m =>
                {
                    var time = TimeSpan.FromMinutes(m);
                    // A slot takes the work type of the first segment whose half-open range
                    // [StartTime, EndTime) covers the slot's start, and "Rest" when none does.
                    var workType = SelectedDayOfWeek.Timeline.WorkSegments.FirstOrDefault(s => s.StartTime <= time && s.EndTime > time)?.WorkType ?? "Rest";
                    // An NC end whose time of day equals Midnight is compared as Midnight24
                    // instead, so an NC running to the end of the day still covers the final
                    // slots.
                    var hasNonConformity = SelectedDayOfWeek.Timeline.NCs.Any(nc => nc.StartDateTime.TimeOfDay <= time && (nc.EndDateTime.TimeOfDay != DateTimeProviderService.Midnight ? nc.EndDateTime.TimeOfDay : DateTimeProviderService.Midnight24) > time);
                    // Only work slots are flagged, even when an NC's range spans rest slots.
                    hasNonConformity = hasNonConformity && workType == "Work";
                    return new HourOfDay(time, workType, true, false, hasNonConformity);
                }).ToList();
                return;
            }

            foreach (var hod in HoursOfDay)
            {
                hod.WorkType = SelectedDayOfWeek.Timeline.WorkSegments.FirstOrDefault(s => s.StartTime <= hod.Hour && s.EndTime > hod.Hour)?.WorkType ?? "Rest";
                var hasNonConformity = SelectedDayOfWeek.Timeline.NCs.Any(nc => nc.StartDateTime.TimeOfDay <= hod.Hour && (nc.EndDateTime.TimeOfDay != DateTimeProviderService.Midnight ? nc.EndDateTime.TimeOfDay : DateTimeProviderService.Midnight24) > hod.Hour);
                hod.HasNonConformity = hasNonConformity && hod.WorkType == "Work";
            }
        }

        public ICommand TapHourOfDayCommand => _tapHourOfDayCommand ?? (_tapHourOfDayCommand = new AnonymousCommand<HourOfDay>(async selectedHourOfDay => await OnTapHourOfDayCommand(selectedHourOfDay)));

        /// <summary>
        /// Does nothing but alert unless edit mode is on. Otherwise it flips one slot and rebuilds
        /// the day's segments from every Work slot, merging neighbours. For example, with 30-minute
        /// slots, work at 08:00 and 08:30 first makes 08:00-08:30, then the second slot finds a
        /// segment ending at 08:30 and extends it to 09:00. Merging relies on HoursOfDay staying in
        /// ascending order.
        /// </summary>
        public async Task OnTapHourOfDayCommand(HourOfDay selectedHourOfDay)
        {
            if (IsEditModeAvailable)
            {
                // The tapped item is matched by its Hour against this view model's list, not by
                // reference.
                var selectedHour = HoursOfDay?.FirstOrDefault(x => x.Hour == selectedHourOfDay?.Hour);
                if (selectedHour != null)
                {
                    selectedHour.WorkType = selectedHour.WorkType == "Rest" ? "Work" : "Rest";

                    var workSegments = new List<TimelineSegment>();

                    foreach (var hod in HoursOfDay.Where(h => h.WorkType == "Work"))
                    {
                        var intervalEnd = hod.Hour.Add(TimeSpan.FromMinutes(_settingsService.HourIntervalInMinutes));
                        var workSegmentIndex = workSegments.FindIndex(s => s.EndTime == hod.Hour);
                        if (workSegmentIndex >= 0)
                        {
                            var s = workSegments[workSegmentIndex].StartDateTime;
                            workSegments[workSegmentIndex] = TimelineSegment.CreateWork(s, SelectedDayOfWeek.Timeline.Date.Add(intervalEnd));
                        }
                        else
                        {
                            workSegments.Add(TimelineSegment.CreateWork(SelectedDayOfWeek.Timeline.Date.Add(hod.Hour), SelectedDayOfWeek.Timeline.Date.Add(intervalEnd)));
                        }

                    }

                    // Replaces the day's whole segment list, so any segment boundary that fell
                    // inside a slot comes back snapped to the slot grid.
                    SelectedDayOfWeek.Timeline.WorkSegments = workSegments;

                    // Compliance must run before ResetHoursOfDay, because the slot NC flags are
                    // read from the NCs it sets.
                    await CalculateCompliance();

                    ResetHoursOfDay(false);

                    RefreshDayDetails();
                }
            }
            else
            {
                await _messagingService.DisplayAlert("Change Schedule", "Change Schedule is not editable at the moment. Click on Start Change Schedule to start editing.","Close");
            }
        }

        /// <summary>
        /// Rebuilds the segment list, the action list and the totals from the selected day's
        /// current timeline, with new list instances each time.
        /// </summary>
        private void RefreshDayDetails()
        {
            WorkSegmentsList = SelectedDayOfWeek.Timeline.WorkSegments.Select(x => ListControlItem.CreateAction(null, $"{x.StartDateTime.TimeOfDay.DisplayHourMinute()} to {x.EndDateTime.TimeOfDay.DisplayHourMinute()}", "\uF054", x, SelectedWorkSegmentAction)).ToList();

            var editActionsList = new List<ListControlItem>()
            {
                ListControlItem.CreateAction("\uF055", "Add work segment", null, "Danube", null, AddWorkSegmentAction),
                ListControlItem.CreateAction("\uF0C5", "Copy Schedule to other days", null, "Black", null, CopyScheduleAction)
            };

            // Index 1 sits between "Add work segment" and "Copy Schedule", and holds either an NC
            // action with the count or a green "Compliant" label.
            if (SelectedDayOfWeek.Timeline.NCs.Any())
            {
                var ncLabel = $"Non-conformities ({SelectedDayOfWeek.Timeline.NCs.Count})";
                editActionsList.Insert(1, ListControlItem.CreateAction("\uF06A", ncLabel, null, "Red", null, NCDetailsAction));
            }
            else
            {
                editActionsList.Insert(1, ListControlItem.CreateLabel("\uF00C", "Compliant", "Green"));
            }

            EditActionsList = editActionsList;

            // Rest is Midnight24 minus total work, so if Midnight24 is 24 hours, 8 hours of work
            // gives 16 hours of rest.
            var totalWork = TimeSpan.FromMinutes(SelectedDayOfWeek.Timeline.WorkSegments.Sum(s => (s.EndTime - s.StartTime).TotalMinutes));
            var totalRest = DateTimeProviderService.Midnight24 - totalWork;

            TotalWork = totalWork.DisplayHourMinuteWithLabel();
            TotalRest = totalRest.DisplayHourMinuteWithLabel();
        }

        /// <summary>
        /// Treats the edited week as repeating. For each day with date D, NCs are checked at D + 7
        /// over the eight dates D to D + 7, each taking the work segments of the edited day with
        /// the same weekday, so D and D + 7 both use that weekday's segments. The seven service
        /// calls run one after another.
        /// </summary>
        private async Task CalculateCompliance()
        {
            foreach (var scheduleByDayOfWeek in SchedulesByDayOfWeek)
            {
                var dateToCalculateNCs = scheduleByDayOfWeek.Timeline.Date.AddDays(7);

                var timelines = Enumerable.Range(-7, 8).Select(x =>
                {
                    var item = SchedulesByDayOfWeek.First(d => d.Timeline.Date.DayOfWeek == dateToCalculateNCs.AddDays(x).DayOfWeek);

                    return Timeline.Create(dateToCalculateNCs.AddDays(x), item.Timeline.WorkSegments, null, null, Models.Enums.ValidationStatus.NotUsed);
                }).ToList();

                scheduleByDayOfWeek.SetTimelineNCs(await _complianceService.CheckForConformity(dateToCalculateNCs, timelines));
            }
        }

        public string TotalWorkTitle => "Work";
        public string TotalRestTitle => "Rest";

        public string TotalWork
        {
            get => _totalWork;
            private set => this.SetProperty(ref _totalWork, value);
        }

        public string TotalRest
        {
            get => _totalRest;
            private set => this.SetProperty(ref _totalRest, value);
        }

        public List<ListControlItem> WorkSegmentsList
        {
            get => _workSegmentsList;
            private set => SetProperty(ref _workSegmentsList, value);
        }

        /// <summary>
        /// A new delegate is created on every read. The segment is stored before the modal is
        /// pushed, so the Edit Segment page can read it through SegmentDetailsSelectedSegment.
        /// </summary>
        private Action<object> SelectedWorkSegmentAction => new Action<object>(async (data) =>
        {
            if (IsEditModeAvailable)
            {
                SegmentDetailsSelectedSegment = data as TimelineSegment;
                _messagingService.PushModalPage(this, "Edit Segment");
            }
            else
            {
                await _messagingService.DisplayAlert("Change Schedule", "Change Schedule is not editable at the moment. Click on Start Change Schedule to start editing.", "Close");
            }
        });

        public List<ListControlItem> EditActionsList
        {
            get => _editActionsList;
            private set => SetProperty(ref _editActionsList, value);
        }

        /// <summary>
        /// Clearing the selected segment leaves SegmentDetailsSelectedSegment null for the "Create
        /// Segment" page.
        /// </summary>
        private Action<object> AddWorkSegmentAction => new Action<object>(data =>
        {
            SegmentDetailsSelectedSegment = null;
            _messagingService.PushModalPage(this, "Create Segment");
        });

        private Action<object> NCDetailsAction => new Action<object>(data =>
        {
            _messagingService.PushModalPage(this, "NC's Detail");
        });

        private Action<object> CopyScheduleAction => new Action<object>(data =>
        {
            _messagingService.PushModalPage(this, "Copy Schedule");
        });

        public List<ListControlItem> WatchkeeperDetailsList
        {
            get => _watchkeeperDetailsList;
            private set => SetProperty(ref _watchkeeperDetailsList, value);
        }

        private Action<object> WatchkeeperDetailsAction => new Action<object>(data =>
        {
            _messagingService.PushModalPage(this, "Watchkeeper Details");
        });

        public string ChangeScheduleButtonText => "Change Schedule";

        public string StartChangeScheduleButtonText => "Start Change Schedule";

        /// <summary>
        /// Only switches edit mode on. Nothing in this class switches it back off, apart from the
        /// page being closed.
        /// </summary>
        public ICommand StartChangeScheduleCommand => _startChangeScheduleCommand ?? (_startChangeScheduleCommand = new AnonymousCommand(() =>
        {
            IsEditModeAvailable = true;
        }));

        public ICommand ChangeScheduleCommand => _changeScheduleCommand ?? (_changeScheduleCommand = new AnonymousCommand(async () => await OnChangeScheduleCommand()));

        /// <summary>
        /// Checks run in order: first any NC on any of the seven days, then watchkeeper
        /// confirmation. Only after both pass is the payload built from the first day's stored
        /// schedule and the active work history.
        /// </summary>
        public async Task OnChangeScheduleCommand()
        {
            if (SchedulesByDayOfWeek.Any(s => s.Timeline.NCs.Any()))
            {
                _messagingService.DisplayAlert("Error", "Unable to save a Non-Conforming schedule.", "Close");
                return;
            }

            if (!_isWatchkeeperValidated)
            {
                _messagingService.DisplayAlert("Error", "You need to confirm the watchkeeper configuration before saving the schedule.", "Close");
                return;
            }

            var firstDay = SchedulesByDayOfWeek.First().Timeline.Date;
            var schedule = _seafarerService.GetSchedule(firstDay);
            var seafarer = _seafarerService.GetSeafarer();
            // WorkHistoryId is the one-based position of the active work history for the first
            // day. An ActiveTo of DateTime.MaxValue is sent as null, and a segment ending at
            // Midnight24 is sent with Midnight as its end.
            var crewSchedule = new PriteTec.Sync.Model.Payloads.CrewSchedule
            {
                Id = schedule.Id.Value,
                WorkHistoryId = seafarer.WorkHistories.IndexOf(seafarer.ActiveWorkHistory(firstDay)) + 1,
                NWKHoursMayVary = NwkHoursMayVary,
                Watchkeeper = Watchkeeper,
                ActiveFrom = schedule.ActiveFrom.Value,
                ActiveTo = schedule.ActiveTo == DateTime.MaxValue ? null : schedule.ActiveTo,
                Schedule = SchedulesByDayOfWeek.Select(s => new PriteTec.Sync.Model.Payloads.WeekSchedule
                {
                    Weekday = (PriteTec.Common.DayOfTheWeek)s.Timeline.Date.ToDayOfTheWeek(),
                    WorkTimings = s.Timeline.WorkSegments.Select(ws => new PriteTec.Sync.Model.Payloads.WorkTiming
                    {
                        StartTime = ws.StartTime,
                        EndTime = ws.EndTime == DateTimeProviderService.Midnight24 ? DateTimeProviderService.Midnight : ws.EndTime
                    }).ToList()
                }).ToList()
            };

            // The schedule is stored locally before it is sent, and the page closes only after the
            // send and the success alert have completed.
            _seafarerService.SetSchedules(new List<CrewSchedule> { crewSchedule.ToAPISchedule() });
            await _syncService.SendCrewSchedule(crewSchedule);
            await _messagingService.DisplayAlert("Success", "Your schedule has been saved.", "Close");
            _messagingService.PopModalPage(this);
        }

        /// <summary>
        /// Outside edit mode the page closes at once. In edit mode it closes only when the discard
        /// prompt returns true.
        /// </summary>
        public override ICommand BackCommand => _backCommand ?? (_backCommand = new AnonymousCommand(async () =>
        {
            var answer = true;

            if (IsEditModeAvailable)
            {
                answer = await _messagingService.DisplayAlert("Error", "All unsaved changes will be lost.", "Close and Discard", "Stay and Edit");
            }
            
            if (answer)
            {
                _messagingService.PopModalPage(this);
            }
        }));

        #region Segment Details View Models

        /// <summary>
        /// Members for the segment pages read the selected day's date and segments, and those pages
        /// write back through UpdateWorkSegments.
        /// </summary>
        public DateTime SegmentDetailsDate => SelectedDayOfWeek.Timeline.Date;

        public List<TimelineSegment> SegmentDetailsWorkSegments => SelectedDayOfWeek.Timeline.WorkSegments;

        /// <summary>
        /// This screen has no open segment, so it always returns null.
        /// </summary>
        public PriteTec.Core.Models.DataModels.OpenSegment SegmentDetailsOpenSegment => null;

        public TimelineSegment SegmentDetailsSelectedSegment { get; private set; }

        /// <summary>
        /// Follows the same write, compliance, slot refresh and list refresh order as a slot tap.
        /// </summary>
        public async Task UpdateWorkSegments(List<TimelineSegment> workSegments)
        {
            SelectedDayOfWeek.Timeline.WorkSegments = workSegments;

            await CalculateCompliance();

            ResetHoursOfDay(false);

            RefreshDayDetails();
        }

        #endregion

        #region NC Details

        /// <summary>
        /// The NC page gets only the selected day's timeline, with no date filter.
        /// </summary>
        public List<Timeline> Timelines => new List<Timeline> { SelectedDayOfWeek.Timeline };

        public DateTime? ToFilter => null;

        #endregion

        #region Copy Schedule

        public DayOfWeek CopyFrom => SelectedDayOfWeek.Timeline.Date.DayOfWeek;

        /// <summary>
        /// Each target day gets new segments with the source times re-based onto the target's own
        /// date, so the days share no segment objects. All seven weekdays are present, so First
        /// always finds a match.
        /// </summary>
        public async Task CopySchedule(IEnumerable<DayOfWeek> to)
        {
            foreach (var dayOfWeek in to)
            {
                var t = SchedulesByDayOfWeek.First(s => s.Timeline.Date.DayOfWeek == dayOfWeek).Timeline;
                var date = t.Date;
                t.WorkSegments = SelectedDayOfWeek.Timeline.WorkSegments.Select(ws => TimelineSegment.CreateWork(date.Add(ws.StartTime), date.Add(ws.EndTime))).ToList();
            }

            await CalculateCompliance();

            ResetHoursOfDay(false);

            RefreshDayDetails();
        }

        #endregion

        #region Watchkeeper

        /// <summary>
        /// Loaded from the stored schedule in Init, overwritten by ValidateWatchkeeperDetails, and
        /// sent as-is on save.
        /// </summary>
        public bool Watchkeeper { get; private set; }
        public bool NwkHoursMayVary { get; private set; }

        /// <summary>
        /// Stores both flags, marks the set-up as confirmed so saving is allowed, and swaps the red
        /// entry for a green "Watchkeeper" one.
        /// </summary>
        public void ValidateWatchkeeperDetails(bool watchkeeper, bool nwkHoursMayVary)
        {
            Watchkeeper = watchkeeper;
            NwkHoursMayVary = nwkHoursMayVary;

            _isWatchkeeperValidated = true;
            WatchkeeperDetailsList = new List<ListControlItem>() { ListControlItem.CreateAction("\uF21A", "Watchkeeper", "\uF00C", "Green", null, WatchkeeperDetailsAction), };
        }
        #endregion
    }
}
