/*
 * Backs a modal for editing one work segment from a parent day view. Init reads the parent's
 * segments and builds the start-time and end-time choices. Start choices are bounded by the
 * previous segment's end, and by the selected end or the current time when the segment is the open
 * one. End choices are bounded by the next segment's start or 24:00. Changing either selection
 * rebuilds both lists within the bounds captured in Init. Save swaps the matching segment in a
 * copy of the parent's list for a new one, validates the list and hands it back through
 * UpdateWorkSegments; Delete removes the segment after confirmation. Init must run before any
 * property is read, since nearly all of them dereference _parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PriteTec.Core.Commands;
using PriteTec.Core.Exceptions;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Services;

namespace PriteTec.Core.ViewModels
{
    public class EditSegmentViewModel : BaseViewModelModal
    {
        readonly ISettingsService _settingsService;
        readonly IDateTimeProviderService _dateTimeProviderService;
        readonly IAppCenterReporterService _appCenterReporterService;
        readonly IAnalyticsService _analyticsService;

        /// <summary>
        /// Assigned in Init and read by nearly every member; the source of segments, the date and
        /// the update callback.
        /// </summary>
        ISegmentDetailsViewModel _parent;

        /// <summary>
        /// Defaults of 00:00 and 24:00. Init replaces them with the first start and last end
        /// option, and they stay fixed while the modal is open, bounding every later recomputation.
        /// </summary>
        TimeSpan _minTime = DateTimeProviderService.Midnight;
        TimeSpan _maxTime = DateTimeProviderService.Midnight24;

        public EditSegmentViewModel(
            IMessagingService messagingService,
            ISettingsService settingsService,
            IDateTimeProviderService dateTimeProviderService,
            IAppCenterReporterService appCenterReporterService,
            IAnalyticsService analyticsService
        ) : base(messagingService)
        {
            _settingsService = settingsService;
            _dateTimeProviderService = dateTimeProviderService;
            _appCenterReporterService = appCenterReporterService;
            _analyticsService = analyticsService;
        }

        public void Init(ISegmentDetailsViewModel parentViewModel)
        {
            _parent = parentViewModel;

            // Example: segments 08:00–10:00 and 12:00–14:00 with the second selected give 10:00;
            // with none earlier in the list, start choices begin at midnight.
            var startTimeFrom = _parent.SegmentDetailsWorkSegments.LastOrDefault(x => x.EndTime < _parent.SegmentDetailsSelectedSegment.StartTime)?.EndTime ?? DateTimeProviderService.Midnight;

            TimeSpan endTime;
            var isEndTimeToNow = false;
            // The selected segment counts as the open segment when its start equals the open
            // segment's StartOnToday.
            if (_parent.SegmentDetailsSelectedSegment.StartDateTime == _parent.SegmentDetailsOpenSegment?.StartOnToday) // For the open segment
            {
                // When the open segment starts in the future, start choices stop at that start
                // time.
                if (_parent.SegmentDetailsOpenSegment.Start > _dateTimeProviderService.Now)
                {
                    endTime = _parent.SegmentDetailsOpenSegment.StartOnToday.TimeOfDay;
                    isEndTimeToNow = true;
                }
                else
                {
                    // Otherwise the limit is the rounded current time less one interval. Example:
                    // 15-minute interval and NowRounded 14:30 give 14:15, unless the selected
                    // segment already ends before that.
                    var minEndTime = _dateTimeProviderService.NowRounded.Add(TimeSpan.FromMinutes(-_settingsService.HourIntervalInMinutes));
                    if (minEndTime > _parent.SegmentDetailsSelectedSegment.EndDateTime)
                        endTime = _parent.SegmentDetailsSelectedSegment.EndTime;
                    else
                    {
                        endTime = minEndTime.TimeOfDay;
                        isEndTimeToNow = true;
                    }
                }
            }
            else
                endTime = _parent.SegmentDetailsSelectedSegment.EndTime;

            // Start choices run from startTimeFrom to endTime around the current start, stepped by
            // the configured hour interval.
            StartTimes = TimeExtension.CalculateTimeRange(startTimeFrom, endTime, _parent.SegmentDetailsSelectedSegment.StartTime, true, isEndTimeToNow, _settingsService.HourInterval);

            TimeSpan endTimeTo;
            // For the segment ending where the open segment starts, the end limit is two intervals
            // before the rounded current time, but never earlier than the segment's own end.
            // Otherwise it is the next segment's start, or 24:00.
            if (_parent.SegmentDetailsSelectedSegment.EndDateTime == _parent.SegmentDetailsOpenSegment?.StartOnToday)
            {
                var newEndTime = _dateTimeProviderService.NowRounded.Add(TimeSpan.FromMinutes(-_settingsService.HourIntervalInMinutes * 2));
                endTimeTo = newEndTime < _parent.SegmentDetailsSelectedSegment.EndDateTime ? _parent.SegmentDetailsSelectedSegment.EndTime : newEndTime.TimeOfDay;
            }
            else
                endTimeTo = parentViewModel.SegmentDetailsWorkSegments.FirstOrDefault(x => x.StartDateTime > _parent.SegmentDetailsSelectedSegment.EndDateTime)?.StartTime ?? DateTimeProviderService.Midnight24;

            EndTimes = TimeExtension.CalculateTimeRange(_parent.SegmentDetailsSelectedSegment.StartTime, endTimeTo, _parent.SegmentDetailsSelectedSegment.EndTime, false, true, _settingsService.HourInterval);

            // The backing fields are written directly because the setters would rebuild both lists
            // using the default 00:00–24:00 bounds.
            _selectedStartTime = _parent.SegmentDetailsSelectedSegment.StartTime;
            _selectedEndTime = _parent.SegmentDetailsSelectedSegment.EndTime;

            // The bounds come from the lists just built, so they hold the widest range this
            // segment may take.
            _minTime = StartTimes.First();
            _maxTime = EndTimes.Last();

            // Depends on _parent, so the view is only told once it has been set.
            OnPropertyChanged(nameof(IsEndTimesVisible));
        }

        /// <summary>
        /// With no open segment the comparison is false and the label reads "started".
        /// </summary>
        public string WorkStartsLabel => _parent.SegmentDetailsOpenSegment?.Start > _dateTimeProviderService.Now ? "Work starts at" : "Work started at";
        public string WorkEndsLabel => "Work ended at";

        public List<TimeSpan> StartTimes { get; set; }

        TimeSpan _selectedStartTime;

        public TimeSpan SelectedStartTime
        {
            get => _selectedStartTime;
            set
            {
                // Skips rebuilding when the picker reports the value it already holds.
                if (value != _selectedStartTime)
                {
                    // Start choices are capped by the current end. End choices restart from the
                    // new start, but only after Init has created them.
                    StartTimes = TimeExtension.CalculateTimeRange(_minTime, SelectedEndTime, value, true, false, _settingsService.HourInterval);
                    if (EndTimes != null)
                        EndTimes = TimeExtension.CalculateTimeRange(value, _maxTime, SelectedEndTime, false, true, _settingsService.HourInterval);

                    // The field is set after the lists are rebuilt; the rebuilds use value
                    // directly, not the old field.
                    _selectedStartTime = value;
                    OnPropertyChanged(nameof(EndTimes));
                    OnPropertyChanged(nameof(SelectedEndTime));
                    OnPropertyChanged(nameof(TotalHours));
                }
            }
        }

        public List<TimeSpan> EndTimes { get; set; }

        TimeSpan _selectedEndTime;

        public TimeSpan SelectedEndTime
        {
            get => _selectedEndTime;
            set
            {
                if (value != _selectedEndTime)
                {
                    // Mirrors the start setter: start choices end at the new value and end choices
                    // stay within _maxTime.
                    StartTimes = TimeExtension.CalculateTimeRange(_minTime, value, SelectedStartTime, true, false, _settingsService.HourInterval);
                    EndTimes = TimeExtension.CalculateTimeRange(SelectedStartTime, _maxTime, value, false, true, _settingsService.HourInterval);

                    _selectedEndTime = value;
                    OnPropertyChanged(nameof(StartTimes));
                    OnPropertyChanged(nameof(SelectedStartTime));
                    OnPropertyChanged(nameof(TotalHours));
                }
            }
        }

        /// <summary>
        /// Example: 09:00 to 17:30 gives a span of 8 h 30 min, formatted by
        /// DisplayHourMinuteWithLabel.
        /// </summary>
        public string TotalHours => $"Total Work: {(SelectedEndTime - SelectedStartTime).DisplayHourMinuteWithLabel()}";

        public string EditButtonText => "Save Work Segment";

        ICommand _editCommand;
        public ICommand EditCommand => _editCommand ?? (_editCommand = new AnonymousCommand(async () => await OnEditCommand()));

        public async Task OnEditCommand()
        {
            // Works on a copy so the parent's list is not changed before UpdateWorkSegments
            // receives the result.
            var workSegments = new List<TimelineSegment>(_parent.SegmentDetailsWorkSegments);
            var selected = _parent.SegmentDetailsSelectedSegment;

            // Matches by exact start and end; when nothing matches, the new segment is simply
            // added.
            var selectedWorkSegment = workSegments.FirstOrDefault(x => x.StartDateTime == selected.StartDateTime && x.EndDateTime == selected.EndDateTime);
            if (selectedWorkSegment != null)
                workSegments.Remove(selectedWorkSegment);

            // Combines the day with the chosen times; an end of 24:00 gives midnight of the
            // following day.
            var segmentToUpdate = TimelineSegment.CreateWork(_parent.SegmentDetailsDate.Add(SelectedStartTime), _parent.SegmentDetailsDate.Add(SelectedEndTime));
            workSegments.Add(segmentToUpdate);

            var validatedSegments = TimelineExtension.GetValidatedRecordedSegments(workSegments);

            await _parent.UpdateWorkSegments(validatedSegments);

            _analyticsService.EditTimeEntrySegment(selected, this.SelectedStartTime, this.SelectedEndTime);

            // Closes only after the parent's update completes; exceptions here are not caught, so
            // the modal stays open.
            _messagingService.PopModalPage(this);
        }

        public string DeleteSegmentButtonText => "Delete Work Segment";

        ICommand _deleteSegmentCommand;
        public ICommand DeleteSegmentCommand => _deleteSegmentCommand ?? (_deleteSegmentCommand = new AnonymousCommand(async () => await OnDeleteSegmentCommand()));

        public async Task OnDeleteSegmentCommand()
        {
            try
            {
                // Cancelling leaves the modal open and the segments untouched.
                var deleteConfirmed = await _messagingService.DisplayAlert("Delete Work Segment", "Are you sure that you want to delete this work segment?", "Delete", "Cancel");
                if (!deleteConfirmed)
                    return;

                var workSegments = new List<TimelineSegment>(_parent.SegmentDetailsWorkSegments);
                var timelineSegmentToDelete = workSegments.FirstOrDefault(x => x.StartDateTime == _parent.SegmentDetailsSelectedSegment.StartDateTime && x.EndDateTime == _parent.SegmentDetailsSelectedSegment.EndDateTime);
                // With no match the unchanged list is still sent to the parent and the modal is
                // closed.
                if (timelineSegmentToDelete != null)
                {
                    workSegments.Remove(timelineSegmentToDelete);
                    _analyticsService.DeleteTimeEntrySegment(timelineSegmentToDelete);
                }
                await _parent.UpdateWorkSegments(workSegments);
                _messagingService.PopModalPage(this);
            }
            catch(Exception ex)
            {
                // Failures are reported with the current time and the parent's segments serialized
                // as JSON; no alert is shown and the modal stays open.
                var exception = new TracingException(nameof(OnDeleteSegmentCommand), ex);
                var information = new List<string>
                {
                    $"Now: {_dateTimeProviderService.Now}",
                    $"_parent.SegmentDetailsWorkSegments: {(_parent?.SegmentDetailsWorkSegments != null ? JsonConvert.SerializeObject(_parent.SegmentDetailsWorkSegments) : "")}",
                    $"_parent.SegmentDetailsSelectedSegment: {(_parent?.SegmentDetailsSelectedSegment != null ? JsonConvert.SerializeObject(_parent.SegmentDetailsSelectedSegment) : null)}"
                };
                _appCenterReporterService.ReportTrace(exception, information);
            }

        }

        /// <summary>
        /// Always true for other days. For today with no open segment, it is hidden while any work
        /// segment spans the current time. With an open segment, it is shown only for segments
        /// ending at or before the open segment's start.
        /// </summary>
        public bool IsEndTimesVisible => _parent.SegmentDetailsDate == _dateTimeProviderService.DateNow
                                            ? _parent.SegmentDetailsOpenSegment == null
                                                ? !_parent.SegmentDetailsWorkSegments.Any(x => x.StartDateTime <= _dateTimeProviderService.Now && x.EndDateTime > _dateTimeProviderService.Now)
                                                : _parent.SegmentDetailsSelectedSegment.EndDateTime <= _parent.SegmentDetailsOpenSegment.StartOnToday
                                            : true;

        public string BackButtonText => "Cancel";

        ICommand _backCommand;
        /// <summary>
        /// Closes without calling the parent, so no segment changes are kept.
        /// </summary>
        public ICommand BackCommand => _backCommand ?? (_backCommand = new AnonymousCommand(() =>
        {
            _analyticsService.CancelEditTimeEntrySegment();
            _messagingService.PopModalPage(this);
        }));

        /// <summary>
        /// Constant identifiers exposed for the view's pickers and buttons.
        /// </summary>
        public string StartTimePickerAutomationId => "StartTimePicker";
        public string EndTimePickerAutomationId => "EndTimePicker";
        public string SaveButtonAutomationId => "SaveButton";
        public string DeleteButtonAutomationId => "DeleteButton";
    }
}
