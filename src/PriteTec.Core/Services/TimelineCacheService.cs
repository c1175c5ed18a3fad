/*
 * Sits in front of another ITimelineService and keeps every stored timeline in memory. It loads
 * them all on the first read and drops the cache after lock, unlock, set, update and delete calls,
 * and after saves that produce sync data. Soft saves of hours and daily comments are held back
 * behind one-shot timers and written later as hard saves. A pending batch is flushed early when a
 * save arrives for other dates. Hard saves send any altered hour records or daily comment to the
 * sync service. The open segment (start, end and work type) is worked out from recorded segments,
 * the seafarer's schedule and work history, in manual or automatic mode depending on settings.
 */
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PriteTec.Core.Helpers;

namespace PriteTec.Core.Services
{
    /// <summary>
    /// Implements the same interface it wraps, so callers can use it in place of the inner service.
    /// </summary>
    public class TimelineCacheService : ITimelineService
    {
        #region Private Members

        /// <summary>
        /// One-shot timer for the pending hours save. It is disposed and replaced on every call to
        /// SaveTimelineHours.
        /// </summary>
        private Timer? _softSaveHoursTimer;
        /// <summary>
        /// One-shot timer for the pending comment save. It is disposed and replaced on every call
        /// to SaveTimelineComment.
        /// </summary>
        private Timer? _softSaveCommentTimer;
        private readonly ITimelineService _timelineService;
        private readonly ISyncService _syncService;
        private readonly ISeafarerService _seafarerService;
        private readonly ISettingsService _settingsService;
        private readonly IDateTimeProviderService _dateTimeProviderService;
        /// <summary>
        /// In-memory copy of all timelines. An empty list means "not loaded", so if the store
        /// itself holds no timelines, every read queries the inner service again.
        /// </summary>
        private List<Timeline> _allTimelines = new List<Timeline>();
        /// <summary>
        /// Timelines from the latest soft save that have not been written yet. An empty list means
        /// nothing is pending, and AreSameTimelineDates relies on that.
        /// </summary>
        protected List<Timeline> _timelinesWaitingToSave = new List<Timeline>();
        /// <summary>
        /// Timeline from the latest soft comment save that has not been written yet, or null when
        /// none is pending.
        /// </summary>
        private Timeline? _commentWaitingToSave;

        #endregion

        #region Constructors

        public TimelineCacheService(ITimelineService timelineService, ISyncService syncService, ISeafarerService seafarerService, ISettingsService settingsService, IDateTimeProviderService dateTimeProviderService)
        {
            _timelineService = timelineService;
            _syncService = syncService;
            _seafarerService = seafarerService;
            _settingsService = settingsService;
            _dateTimeProviderService = dateTimeProviderService;
        }

        #endregion

        #region ITimelineService Implementaion


        /// <summary>
        /// Get timeline for whole day
        /// </summary>
        /// <returns>timeline of whole day</returns>
        public Timeline GetTimeline(DateTime date)
        {
            // Returns a newly created timeline for the date when none is cached. That new timeline
            // is not added to the cache.
            return GetTimelines(date, date).FirstOrDefault() ?? Timeline.Create(date);
        }

        /// <summary>
        /// Get set of timelines by selected time period
        /// </summary>
        /// <param name="from">start day of time period</param>
        /// <param name="to">end day of time period</param>
        /// <returns>List of timelines for selected time period</returns>
        public List<Timeline> GetTimelines(DateTime from, DateTime to)
        {
            // Loads the full range from MinValue to MaxValue once, so later range queries filter
            // in memory.
            if (!_allTimelines.Any())
                _allTimelines = _timelineService.GetTimelines(DateTime.MinValue, DateTime.MaxValue);

            // Both bounds are inclusive, so passing the same date twice returns that single day's
            // timeline.
            return _allTimelines.Where(x => x.Date >= from && x.Date <= to).ToList();
        }

        /// <summary>
        /// Set list of timelines by selected time period
        /// </summary>
        /// <param name="timelines">List of timelines</param>
        public void SetTimelines(List<Timeline> timelines)
        {
            _timelineService.SetTimelines(timelines);
            // Assigning a new empty list makes the next read reload from the inner service.
            _allTimelines = new List<Timeline>();
        }

        /// <summary>
        /// Update Timeline
        /// </summary>
        public void UpdateTimeline(Timeline timeline)
        {
            _timelineService.UpdateTimeline(timeline);
            _allTimelines = new List<Timeline>();
        }

        /// <summary>
        /// Delete all TimeLineSegments and Timelines from the database.
        /// </summary>
        public void DeleteTimelines()
        {
            _timelineService.DeleteTimelines();
            _allTimelines = new List<Timeline>();
        }

        /// <summary>
        /// Update a set of timelines (usually for two days)
        /// </summary>
        /// <param name="asTimelines">timelines</param>
        /// <param name="isSoftSave">perform a soft save</param>
        public virtual async Task<DataToSync> SaveTimelineHours(List<Timeline> asTimelines, bool isSoftSave)
        {
            // Cancels any pending delayed hours save. The pending list itself stays until it is
            // flushed or replaced below.
            _softSaveHoursTimer?.Dispose();

            // Do a soft save if required
            if (isSoftSave)
            {
                // Process the previous soft save timeline
                if (!AreSameTimelineDates(asTimelines))
                    await SaveTimelineHours(_timelinesWaitingToSave, false);

                // When the dates match the pending batch, the newer batch replaces it without the
                // older one being written, since it covers the same days.
                _timelinesWaitingToSave = asTimelines;

                // Create a new soft save timer to save the timelines after 10 seconds
                _softSaveHoursTimer = new Timer(async e => await OnSoftSaveTimerExpired(asTimelines), null, 10000, 0);
            }
            else
            {
                // Process the previous soft save timeline of other dates
                if (!AreSameTimelineDates(asTimelines))
                    await SaveTimelineHours(_timelinesWaitingToSave, false);

                // When called from the flush above with the pending list itself,
                // AreSameTimelineDates compares that list with itself and returns true, so the
                // recursion stops after one level.
                _timelinesWaitingToSave = new List<Timeline>();
                var dataToSync = await _timelineService.SaveTimelineHours(asTimelines, isSoftSave);

                // Sync is sent if either list is non-null, and the cache is cleared only in that
                // case.
                if (dataToSync?.AlteredSessionsTimelines != null || dataToSync?.NCsTimelines != null)
                {
                    await _syncService.SendHourRecordUpdate(dataToSync.AlteredSessionsTimelines, dataToSync.NCsTimelines);
                    _allTimelines = new List<Timeline>();
                }
            }

            // The inner result is consumed here, so callers always receive null.
            return null;
        }

        /// <summary>
        /// Update Timeline Daily Comment
        /// </summary>
        public async Task<DataToSync> SaveTimelineComment(Timeline timeline, bool isSoftSave)
        {
            // Cancels any pending delayed comment save before deciding what to do with the new
            // one.
            _softSaveCommentTimer?.Dispose();

            // Process the previous soft save comment of another date
            if (_commentWaitingToSave is { } waiting && waiting.Date != timeline.Date)
                await SaveTimelineComment(waiting, false);

            // A soft save keeps this timeline pending. A hard save clears the pending comment,
            // because it writes directly.
            _commentWaitingToSave = isSoftSave ? timeline : null;

            // Do a soft save if required
            if (isSoftSave)
                _softSaveCommentTimer = new Timer(async e => await OnSoftSaveCommentTimerExpired(timeline), null, 5000, 0);
            else
            {
                // isSoftSave is always false on this path.
                var dataToSync = await _timelineService.SaveTimelineComment(timeline, isSoftSave); ;

                if (dataToSync?.DailyComment != null)
                {
                    await _syncService.SendDailyComment(dataToSync.DailyComment);
                    _allTimelines = new List<Timeline>();
                }
            }

            // Always returns null; the sync data is handled above.
            return null;
        }

        /// <summary>
        /// Locks Timeline Dates
        /// </summary>
        /// <param name="from">start date</param>
        /// <param name="to">end date</param>
        public async Task LockTimelines(DateTime from, DateTime to)
        {
            // Work histories are read once and reused for every day in the range.
            var workHistories = _seafarerService.GetSeafarer().WorkHistories;

            // Ensure all timelines are lockable given normal time boundaries and such.
            for (var date = from; date <= to; date = date.AddDays(1))
            {
                // Picks the first history whose active range covers the date, inclusive at both
                // ends. If none covers it, only today's date triggers trimming.
                var currentWorkHistory = workHistories.FirstOrDefault(wh => wh.ActiveFrom <= date && wh.ActiveTo >= date);

                // Only the current date or the last day of the active work history needs trimming
                if (date == _dateTimeProviderService.DateNow || date == currentWorkHistory?.ActiveTo)
                {
                    // Get the existing timeline.
                    var timeline = GetTimeline(date);
                    // Get the most current segment. Time past will be recorded up to this point.
                    var currentSegment = timeline.AllSegments.FirstOrDefault(s => s.StartDateTime <= _dateTimeProviderService.Now && s.EndDateTime > _dateTimeProviderService.Now);
                    // Drop work segments starting after the current segment.
                    timeline.WorkSegments = timeline.WorkSegments.Where(s => s.StartDateTime < (currentSegment?.EndDateTime ?? DateTime.MaxValue)).ToList();
                    // Save the timeline updates.
                    await SaveTimelineHours(new List<Timeline> { timeline }, false);
                }
            }

            // Perform the lock
            await _timelineService.LockTimelines(from, to);
            // Locking changes stored state, so the cache is dropped even though SaveTimelineHours
            // may already have cleared it.
            _allTimelines = new List<Timeline>();
        }

        /// <summary>
        /// Unlocks Timeline Dates
        /// </summary>
        /// <param name="from">start date</param>
        /// <param name="to">end date</param>
        public void UnlockTimelines(DateTime from, DateTime to)
        {
            _timelineService.UnlockTimelines(from, to);
            _allTimelines = new List<Timeline>();
        }

        /// <summary>
        /// Calculate Open Segment Time Range "from" - "until"
        /// </summary>
        /// <param name="timeline">Active timeline</param>
        public OpenSegment CalculateOpenSegment(Timeline timeline)
        {
            // Exact string comparison: any value other than "Manual", including null, uses
            // automatic mode.
            return _settingsService.LoggingMode == "Manual" ? CalculateManualOpenSegment(timeline) : CalculateAutoOpenSegment(timeline);
        }

        #endregion
        
        /// <summary>
        /// Returns true when nothing is pending, so no flush happens. Otherwise the counts must
        /// match and every incoming date must appear in the pending list. Example: pending [Mon,
        /// Tue] and incoming [Tue, Wed] gives false and forces a flush. An empty incoming list
        /// against a non-empty pending list also gives false.
        /// </summary>
        protected bool AreSameTimelineDates(List<Timeline> asTimelines)
        {
            if (!_timelinesWaitingToSave.Any())
                return true;

            if (_timelinesWaitingToSave.Count() != asTimelines.Count())
                return false;

            return asTimelines.Any() && asTimelines.All(x => _timelinesWaitingToSave.Any(y => y.Date == x.Date));
        }

        private async Task OnSoftSaveCommentTimerExpired(object state)
        {
            // Disposes the timer that fired, so it cannot run again.
            _softSaveCommentTimer.Dispose();

            if (state is Timeline timeline)
                await SaveTimelineComment(timeline, false);
        }

        private async Task OnSoftSaveTimerExpired(object state)
        {
            _softSaveHoursTimer.Dispose();
            // Emptying the pending list first makes AreSameTimelineDates return true inside the
            // hard save, so nothing is flushed twice.
            _timelinesWaitingToSave = new List<Timeline>();

            if (state is List<Timeline> timelines)
                await SaveTimelineHours(timelines, false);
        }

        private OpenSegment CalculateManualOpenSegment(Timeline timeline)
        {
            // Requires at least one segment; Enumerable.Last throws on an empty sequence.
            var lastRecordedSegment = timeline.AllSegments.Last();
            // Default end: midnight two days after a Work segment's start date, otherwise one
            // month after it. Example: Work starting on the 5th at 10:00 gives the 7th at 00:00.
            var until = lastRecordedSegment.WorkType == "Work" ? lastRecordedSegment.StartDateTime.Date.AddDays(2) : lastRecordedSegment.StartDateTime.Date.AddMonths(1);

            // If the segment starts at the beginning of this day, then determine where the interval 
            // will end based on the last segment of a different type.
            if (lastRecordedSegment.StartDateTime == _dateTimeProviderService.DateNow)
            {
                // Looks back over the previous 30 days, up to yesterday, for the most recent
                // segment whose type differs from the last one.
                var lastTimelines = GetTimelines(_dateTimeProviderService.DateNow.AddDays(-30), _dateTimeProviderService.DateNow.AddDays(-1));
                var firstDifferentSegment = lastTimelines.SelectMany(t => t.AllSegments.Where(s => s.WorkType != lastRecordedSegment.WorkType)).LastOrDefault();

                // The end is recomputed from the date the differing segment ended and used only if
                // it falls after the current segment's start. Example: today is the 5th, a Work
                // segment starts at 00:00 and Rest ended on the 4th at 08:00; until2 is the 6th,
                // which replaces the 7th.
                if (firstDifferentSegment is { } && firstDifferentSegment.EndDateTime < lastRecordedSegment.StartDateTime)
                {
                    var until2 = lastRecordedSegment.WorkType == "Work" ? firstDifferentSegment.EndDateTime.Date.AddDays(2) : firstDifferentSegment.EndDateTime.Date.AddMonths(1);

                    if (until2 > lastRecordedSegment.StartDateTime)
                        until = until2;
                }
            }

            // The open segment starts where the last segment starts, unless it continues a run of
            // the same type from earlier days.
            var from = lastRecordedSegment.StartDateTime;

            // If the segment starts at the beginning of this day, then determine where the interval 
            // will start from based on the last segment of a different type.
            if (lastRecordedSegment.StartDateTime == _dateTimeProviderService.DateNow)
            {
                var lastTimelines = GetTimelines(_dateTimeProviderService.DateNow.AddDays(-30), _dateTimeProviderService.DateNow.AddDays(-1));
                var firstDifferentSegment = lastTimelines.SelectMany(t => t.AllSegments.Where(s => s.WorkType != lastRecordedSegment.WorkType)).LastOrDefault();

                // Moves the start back to where the previous differing segment ended, so a
                // same-type run across midnight counts as one interval.
                if (firstDifferentSegment is { } && firstDifferentSegment.EndDateTime < lastRecordedSegment.StartDateTime)
                    from = firstDifferentSegment.EndDateTime;
            }

            // The current date is passed along with the computed start, end and work type.
            return new OpenSegment(from, until, lastRecordedSegment.WorkType, _dateTimeProviderService.DateNow);
        }

        private OpenSegment CalculateAutoOpenSegment(Timeline timeline)
        {
            string? workType;

            var now = _dateTimeProviderService.Now;
            var nowTomorrow = _dateTimeProviderService.DateNow.AddDays(1);

            var scheduledToday = _seafarerService.GetScheduledSegments(_dateTimeProviderService.DateNow).GetAllSegments(_dateTimeProviderService.DateNow);
            var scheduledTomorrow = _seafarerService.GetScheduledSegments(nowTomorrow).GetAllSegments(nowTomorrow);

            // Both lookups find the segment covering the current moment. Both results are
            // dereferenced below, so recorded and scheduled segments must cover now.
            var currentRecordedSegment = timeline.AllSegments.FirstOrDefault(s => s.StartDateTime <= now && s.EndDateTime > now);
            var currentScheduledSegment = scheduledToday.FirstOrDefault(s => s.StartDateTime <= now && s.EndDateTime > now);

            DateTime openSegmentFrom;
            DateTime openSegmentUntil;

            // The recorded type differs from the schedule at the current moment.
            if (currentRecordedSegment.WorkType != currentScheduledSegment.WorkType)
            {
                var nextScheduledSegment = scheduledToday.FirstOrDefault(s => s.StartDateTime == currentScheduledSegment.EndDateTime);

                // If the next scheduled segment ends exactly where the recorded one does, the
                // recorded segment remains open. It is extended past its end only when it runs to
                // tomorrow's midnight.
                if (nextScheduledSegment is { } && nextScheduledSegment.EndDateTime == currentRecordedSegment.EndDateTime)
                {
                    openSegmentFrom = currentRecordedSegment.StartDateTime;
                    workType = currentRecordedSegment.WorkType;
                    openSegmentUntil = currentRecordedSegment.EndDateTime == nowTomorrow ? CalculateAutoOpenSegmentOpenUntil(currentRecordedSegment, scheduledToday, scheduledTomorrow) : currentRecordedSegment.EndDateTime;
                }
                else
                {
                    // Otherwise the next contiguous recorded segment, if any, becomes the open
                    // one.
                    var nextRecordedSegment = timeline.AllSegments.FirstOrDefault(s => s.StartDateTime == currentRecordedSegment.EndDateTime);

                    if (nextRecordedSegment is { })
                    {
                        openSegmentFrom = nextRecordedSegment.StartDateTime;
                        workType = nextRecordedSegment.WorkType;
                        openSegmentUntil = CalculateAutoOpenSegmentOpenUntil(nextRecordedSegment, scheduledToday, scheduledTomorrow);
                    }
                    else
                    {
                        openSegmentFrom = currentRecordedSegment.StartDateTime;
                        workType = currentRecordedSegment.WorkType;
                        openSegmentUntil = CalculateAutoOpenSegmentOpenUntil(currentRecordedSegment, scheduledToday, scheduledTomorrow);
                    }
                }
            }
            else if (currentRecordedSegment.EndDateTime != currentScheduledSegment.EndDateTime && currentRecordedSegment.EndDateTime != nowTomorrow)
            {
                // Same type as scheduled, but the recorded segment ends at a different time than
                // the schedule and not at midnight. The next contiguous recorded segment is
                // preferred.
                var nextRecordedSegment = timeline.AllSegments.FirstOrDefault(s => s.StartDateTime == currentRecordedSegment.EndDateTime);

                if (nextRecordedSegment is { })
                {
                    openSegmentFrom = nextRecordedSegment.StartDateTime;
                    workType = nextRecordedSegment.WorkType;
                    openSegmentUntil = CalculateAutoOpenSegmentOpenUntil(nextRecordedSegment, scheduledToday, scheduledTomorrow);
                }
                else
                {
                    openSegmentFrom = currentRecordedSegment.StartDateTime;
                    workType = currentRecordedSegment.WorkType;
                    openSegmentUntil = CalculateAutoOpenSegmentOpenUntil(currentRecordedSegment, scheduledToday, scheduledTomorrow);
                }
            }
            else if (currentRecordedSegment.EndDateTime == currentScheduledSegment.EndDateTime && currentRecordedSegment.EndDateTime == nowTomorrow)
            {
                // Both end at tomorrow's midnight. The segment extends into tomorrow only if
                // tomorrow's schedule starts at midnight with the same type.
                openSegmentFrom = currentRecordedSegment.StartDateTime;
                workType = currentRecordedSegment.WorkType;

                if (scheduledTomorrow.FirstOrDefault(s => s.StartDateTime == currentRecordedSegment.EndDateTime && s.WorkType == currentRecordedSegment.WorkType) is null)
                    openSegmentUntil = currentScheduledSegment.EndDateTime;
                else
                    openSegmentUntil = CalculateAutoOpenSegmentOpenUntil(currentRecordedSegment, scheduledToday, scheduledTomorrow);
            }
            else
            {
                // Remaining case: exactly one of the two end times equals tomorrow's midnight. The
                // scheduled end is used.
                openSegmentFrom = currentRecordedSegment.StartDateTime;
                workType = currentRecordedSegment.WorkType;
                openSegmentUntil = currentScheduledSegment.EndDateTime;
            }

            var from = openSegmentFrom;

            // An open segment starting at today's 00:00 may continue a same-type run from earlier
            // days, so the start is moved back.
            if (openSegmentFrom == _dateTimeProviderService.DateNow)
            {
                var currentWorkHistory = _seafarerService.GetSeafarer().ActiveWorkHistory(_dateTimeProviderService.DateNow);
                var startDate = currentWorkHistory.ActiveFrom;

                // The lookback begins at the work history start but goes back no more than 30
                // days. Example: ActiveFrom on the 1st and today the 20th keeps the 1st;
                // ActiveFrom two months ago becomes today minus 30 days.
                if (startDate.AddDays(30) < _dateTimeProviderService.DateNow)
                    startDate = _dateTimeProviderService.DateNow.AddDays(-30);

                var lastTimelines = GetTimelines(startDate, _dateTimeProviderService.DateNow.AddDays(-1));
                // Takes the latest segment of a different type, across the timelines in date
                // order.
                var firstDifferentSegment = lastTimelines.SelectMany(t => t.AllSegments.Where(s => s.WorkType != workType)).LastOrDefault();

                if (firstDifferentSegment is { } && firstDifferentSegment.EndDateTime < openSegmentFrom)
                    from = firstDifferentSegment.EndDateTime;
            }

            return new OpenSegment(from, openSegmentUntil, workType, _dateTimeProviderService.DateNow);
        }

        /// <summary>
        /// Finds how long the open segment runs: to the end of the next scheduled segment of the
        /// same type, or to a midnight boundary when none follows.
        /// </summary>
        private DateTime CalculateAutoOpenSegmentOpenUntil(TimelineSegment current, List<TimelineSegment> scheduledToday, List<TimelineSegment> scheduledTomorrow)
        {
            // Searches from the later of the segment's start and the current moment, so scheduled
            // segments already past are ignored.
            var osStartTime = current.StartDateTime > _dateTimeProviderService.Now ? current.StartDateTime : _dateTimeProviderService.Now;

            DateTime osUntilTime = current.StartDateTime.Date.AddDays(1);

            // Finds the first same-type scheduled segment later today.
            var nextSameTypeSegment = scheduledToday.FirstOrDefault(s => s.WorkType == current.WorkType && s.StartDateTime > osStartTime);

            if (nextSameTypeSegment is null)
            {
                // With none left today, the end of tomorrow's first same-type segment is used.
                // Failing that, the end is tomorrow's midnight if the segment started at today's
                // 00:00, or the following midnight otherwise.
                nextSameTypeSegment = scheduledTomorrow.FirstOrDefault(s => s.WorkType == current.WorkType);

                if (nextSameTypeSegment is { })
                    osUntilTime = nextSameTypeSegment.EndDateTime;
                else if (current.StartDateTime == _dateTimeProviderService.DateNow)
                    osUntilTime = osStartTime.Date.AddDays(1);
                else
                    osUntilTime = osStartTime.Date.AddDays(2);
            }
            else if (nextSameTypeSegment is { })
            {
                // A same-type segment ending at 24:00 continues into a same-type segment starting
                // at that instant tomorrow, if there is one. Otherwise the end falls at the
                // midnight after the current segment's start.
                if (nextSameTypeSegment.EndTime == DateTimeProviderService.Midnight24)
                {
                    nextSameTypeSegment = scheduledTomorrow.FirstOrDefault(s => s.WorkType == current.WorkType && s.StartDateTime == nextSameTypeSegment.EndDateTime);

                    if (nextSameTypeSegment is { })
                        osUntilTime = nextSameTypeSegment.EndDateTime;
                    else
                        osUntilTime = current.StartDateTime.Date.AddDays(1);
                }
                else
                    osUntilTime = nextSameTypeSegment.EndDateTime;
            }

            return osUntilTime;
        }
    }
}
