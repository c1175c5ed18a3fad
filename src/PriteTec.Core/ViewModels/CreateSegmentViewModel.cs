/*
 * Collects a start time and an end time for a new work segment, keeps the two pickers' choice
 * lists consistent with each other, and adds the segment to a parent's list. Init must be called
 * before binding. It builds full-day choice lists at the configured hour interval and defaults the
 * range to the whole day, or to start where the parent's last work segment ends. Each setter
 * rebuilds both lists around the new bound. The create command merges the new segment with the
 * existing ones, validates them, sends them back through the parent and closes the modal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PriteTec.Core.Commands;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Services;

namespace PriteTec.Core.ViewModels
{
    public class CreateSegmentViewModel : BaseViewModelModal
    {
        private readonly ISettingsService _settingsService;
        private readonly IAnalyticsService _analyticsService;
        /// <summary>
        /// Upper limit for end times: Init sets it to the end of the day, and both setters pass it
        /// as the top of the end-time range.
        /// </summary>
        private TimeSpan _maxTime = DateTimeProviderService.Midnight24;
        private ISegmentDetailsViewModel _parentViewModel;
        private TimeSpan _selectedStartTime;
        private TimeSpan _selectedEndTime;

        public CreateSegmentViewModel(IMessagingService messagingService,
            ISettingsService settingsService,
            IAnalyticsService analyticsService) : base(messagingService)
        {
            _settingsService = settingsService;
            _analyticsService = analyticsService;
        }

        public void Init(ISegmentDetailsViewModel parentViewModel)
        {
            _parentViewModel = parentViewModel;

            TimeSpan min = DateTimeProviderService.Midnight;
            TimeSpan max = DateTimeProviderService.Midnight24;
            // Start choices cover the whole day with midnight preselected, and end choices cover
            // the whole day with the end of the day preselected.
            StartTimes = TimeExtension.CalculateTimeRange(min, max, min, true, false, _settingsService.HourInterval);
            EndTimes = TimeExtension.CalculateTimeRange(min, max, max, false, true, _settingsService.HourInterval);

            _selectedStartTime = min;
            _selectedEndTime = _maxTime = max;

            // Only the last entry of the parent's list is checked. A null list or an empty list
            // leaves the start at midnight.
            var work = parentViewModel.SegmentDetailsWorkSegments?.LastOrDefault();
            // The start is moved only when that segment ends before the default end, so the start
            // never reaches or passes the end.
            if (work is { } && work.EndTime < _selectedEndTime)
            {
                _selectedStartTime = work.EndTime;
            }
        }

        public string WorkStartsLabel => "Work starts at";

        public string WorkEndsLabel => "Work ends at";

        public List<TimeSpan> StartTimes { get; set; }

        public TimeSpan SelectedStartTime
        {
            get => _selectedStartTime;
            set
            {
                if (value != _selectedStartTime)
                {
                    // Start choices are capped at the current end time, so no start can be picked
                    // after the chosen end.
                    StartTimes = TimeExtension.CalculateTimeRange(DateTimeProviderService.Midnight,
                        SelectedEndTime, value, true, false, _settingsService.HourInterval);

                    // Skips rebuilding the end choices while that list has not been built yet. The
                    // new end range runs from the new start up to _maxTime.
                    if (EndTimes is { })
                    {
                        EndTimes = TimeExtension.CalculateTimeRange(value, _maxTime,
                            SelectedEndTime, false, true, _settingsService.HourInterval);
                    }

                    _selectedStartTime = value;
                    // The end-side properties and the total are announced because they depend on
                    // the start that was just stored.
                    OnPropertyChanged(nameof(EndTimes));
                    OnPropertyChanged(nameof(SelectedEndTime));
                    OnPropertyChanged(nameof(TotalHours));
                }
            }
        }

        public List<TimeSpan> EndTimes { get; set; }

        public TimeSpan SelectedEndTime
        {
            get => _selectedEndTime;
            set
            {
                if (value != _selectedEndTime)
                {
                    // The new end caps the start choices, and the end choices run from the current
                    // start up to _maxTime.
                    StartTimes = TimeExtension.CalculateTimeRange(DateTimeProviderService.Midnight,
                        value, SelectedStartTime, true, false, _settingsService.HourInterval);

                    EndTimes = TimeExtension.CalculateTimeRange(SelectedStartTime, _maxTime,
                        value, false, true, _settingsService.HourInterval);

                    _selectedEndTime = value;
                    OnPropertyChanged(nameof(StartTimes));
                    OnPropertyChanged(nameof(SelectedStartTime));
                    OnPropertyChanged(nameof(TotalHours));
                }
            }
        }

        /// <summary>
        /// The span is end minus start. For example, a start of 08:00 and an end of 17:30 gives 9
        /// hours 30 minutes, formatted by DisplayHourMinuteWithLabel.
        /// </summary>
        public string TotalHours => "Total Work: " + TimeExtension.DisplayHourMinuteWithLabel(SelectedEndTime - SelectedStartTime);

        public string CreateButtonText => "Create Work Segment";

        private ICommand _createCommand;

        public ICommand CreateCommand =>
            _createCommand ??= new AnonymousCommand(async () =>
            {
                DateTime date = _parentViewModel.SegmentDetailsDate;
                // The parent's segment list must be non-null here because it is copied. The new
                // segment's times are the chosen times added to the parent's date.
                List<TimelineSegment> workSegments = new List<TimelineSegment>(_parentViewModel.SegmentDetailsWorkSegments)
                {
                    TimelineSegment.CreateWork(date.Add(SelectedStartTime), date.Add(SelectedEndTime))
                };

                // The combined list, including the new segment, passes through
                // GetValidatedRecordedSegments before the parent stores it. Analytics and closing
                // the page follow only after that await completes.
                await _parentViewModel.UpdateWorkSegments(TimelineExtension.GetValidatedRecordedSegments(workSegments));
                _analyticsService.CreateTimeEntrySegment(SelectedStartTime, SelectedEndTime);
                _messagingService.PopModalPage(this);
            });

        public string BackButtonText => "Cancel";

        public string StartTimePickerAutomationId => "StartTimePicker";

        public string EndTimePickerAutomationId => "EndTimePicker";

        public string SaveButtonAutomationId => "SaveButton";
    }
}
