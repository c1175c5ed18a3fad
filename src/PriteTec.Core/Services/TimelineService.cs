/*
 * Keeps the local store of daily timelines and merges edited work hours, comments and sign-off
 * status into it. Reads load every stored row, convert it to a Timeline, filter by date and sort,
 * so callers always get ascending dates. SaveTimelineHours and SaveTimelineComment compare
 * incoming data with the stored version, persist what changed with fresh UTC timestamps, and
 * return a DataToSync listing what to send to the server. SetTimelines replaces the whole store,
 * so it must run before any per-day update that should survive.
 */
using PriteTec.Core.Exceptions;
using PriteTec.Core.Helpers;
using PriteTec.Core.Helpers.Repository;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PriteTec.Core.Services
{
    public class TimelineService : ITimelineService
    {
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly IComplianceService _complianceService;
        private readonly ISeafarerService _seafarerService;
        private readonly ISettingsService _settingsService;
        private readonly IAppCenterReporterService _appCenterReporterService;
        private readonly IRepository<Repositories.DataObjects.TimelineDataObject> _timelineRepository;

        public TimelineService(IDateTimeProviderService dateTimeProviderService, IComplianceService complianceService, ISeafarerService seafarerService,
                               ISettingsService settingsService, IAppCenterReporterService appCenterReporterService, IRepository<Repositories.DataObjects.TimelineDataObject> timelineRepository)
        {
            _dateTimeProviderService = dateTimeProviderService;
            _complianceService = complianceService;
            _seafarerService = seafarerService;
            _settingsService = settingsService;
            _appCenterReporterService = appCenterReporterService;
            _timelineRepository = timelineRepository;
        }

        /// <summary>
        /// Always throws MethodAccessException, so code that asks this class for a single day's
        /// timeline fails at runtime.
        /// </summary>
        public Timeline GetTimeline(DateTime date)
        {
            throw new MethodAccessException("This method should never be executed. Use TimelineCacheService.GeTimeline(Date date) instead.");
        }

        /// <summary>
        /// Both bounds are inclusive: a range of 1 to 3 Jan returns the stored 1, 2 and 3 Jan
        /// timelines, earliest first.
        /// </summary>
        public List<Timeline> GetTimelines(DateTime from, DateTime to)
        {
            var timelines = _timelineRepository.GetAll().Select(t => t.ToTimeline())
                                               .Where(x => x.Date >= from && x.Date <= to)
                                               .OrderBy(x => x.Date);

            return timelines.ToList();
        }

        public void SetTimelines(List<Timeline> timelines)
        {
            // The store is emptied first, so days missing from the list are deleted rather than
            // kept.
            _timelineRepository.RemoveAll();
            // One timestamp is read once, so every timeline in this batch gets the same three
            // last-updated values.
            var timestamp = _dateTimeProviderService.UtcNow;
            foreach (var timeline in timelines)
            {
                // A MinValue time-entry stamp marks a day that was never edited, and only such
                // days get their segments rebuilt; edited days keep theirs.
                if (timeline.TimeEntryLastUpdated == DateTimeOffset.MinValue)
                {
                    // If LoggingMode is set to manual, set empty timeline segments rather than scheduled ones.
                    if (_settingsService.LoggingMode == "Manual")
                    {
                        timeline.WorkSegments = new List<TimelineSegment>();
                    }
                    else
                    {
                        timeline.WorkSegments = _seafarerService.GetScheduledSegments(timeline.Date);
                    }
                }
                
                // All three stamps are set after the check above, so the next call no longer
                // treats this day as unedited.
                timeline.TimeEntryLastUpdated = timestamp.UtcDateTime;
                timeline.NCsLastUpdated = timestamp.UtcDateTime;
                timeline.DailyCommentLastUpdated = timestamp.UtcDateTime;
                _timelineRepository.InsertOrUpdate(timeline.ToDataObject());
            }
        }

        public void UpdateTimeline(Timeline timeline)
        {
            _timelineRepository.InsertOrUpdate(timeline.ToDataObject());
        }

        public void DeleteTimelines()
        {
            _timelineRepository.RemoveAll();
        }

        /// <summary>
        /// asTimelines must not be empty, because Min and Max of an empty date sequence throw. Only
        /// full saves are accepted, and the result carries the edited days plus any days whose
        /// non-conformities changed.
        /// </summary>
        public async Task<DataToSync?> SaveTimelineHours(List<Timeline> asTimelines, bool isSoftSave)
        {
            if (isSoftSave)
            {
                throw new MethodAccessException("This method should never be executed on a soft save mode. Only valid for full saves and sync to the server.");
            }

            var startDate = asTimelines.Select(x => x.Date).Min();
            var endDate = asTimelines.Select(x => x.Date).Max();
            // Non-conformity checks can reach seven days ahead. For edits on 1–3 Jan, endDate is 3
            // Jan, the window ends on 10 Jan, and all stored history up to 10 Jan is loaded.
            var referencePeriodEndDate = endDate.AddDays(7);
            var allTimelines = GetTimelines(DateTime.MinValue, referencePeriodEndDate);

            foreach (var asTimeline in asTimelines)
            {
                // An edited day replaces the stored day at the same index, which keeps the list in
                // date order. An edited date with no stored row is not added.
                var i = allTimelines.FindIndex(t => t.Date == asTimeline.Date);
                if (i >= 0)
                {
                    allTimelines.RemoveAt(i);
                    allTimelines.Insert(i, asTimeline);
                }
            }

            // This query is lazy, so it is evaluated over allTimelines after the replacements
            // above.
            var timelinesToCalculateNCs = allTimelines.Where(t => t.Date >= startDate && t.Date <= referencePeriodEndDate);

            var asTimelinesToSync = new List<Timeline>();
            var ncTimelinesToSync = new List<Timeline>();
            foreach (var timeline in timelinesToCalculateNCs)
            {
                // The stored row is re-read for each day, and days whose stored status is not
                // valid are left untouched: no segment copy, no NC update and no save.
                var dbTimeline = _timelineRepository.Get(timeline.Date.ToTimelineDataObjectKey()).ToTimeline();
                if (!dbTimeline.ValidationStatus.IsValid())
                {
                    continue;
                }

                // Non-conformities for each date are computed against the merged list, so unsaved
                // edits on other days already count.
                var nonConformities = await _complianceService.CheckForConformity(timeline.Date, allTimelines);

                // Only dates the caller edited get the new segments and a new time-entry stamp.
                // Days later in the window only have their NCs refreshed.
                if (asTimelines.Any(t => t.Date == timeline.Date))
                {
                    dbTimeline.WorkSegments = timeline.WorkSegments;
                    dbTimeline.TimeEntryLastUpdated = _dateTimeProviderService.UtcNow.UtcDateTime;
                    asTimelinesToSync.Add(dbTimeline);
                }

                if (dbTimeline.NonConformitiesHaveChanged(nonConformities))
                {
                    dbTimeline.NCs = nonConformities;
                    dbTimeline.NCsLastUpdated = _dateTimeProviderService.UtcNow.UtcDateTime;
                    ncTimelinesToSync.Add(dbTimeline);
                }

                _timelineRepository.InsertOrUpdate(dbTimeline.ToDataObject());
            }

            // The result depends only on whether any edited day was saved. If every edited day was
            // skipped, any NC changes are already stored but not returned.
            if (asTimelinesToSync.Any())
            {
                return new DataToSync
                {
                    AlteredSessionsTimelines = asTimelinesToSync,
                    NCsTimelines = ncTimelinesToSync
                };
            }

            // When no edited day was saved, the inputs and the computed window are reported as a
            // trace, and null is returned instead of sync data.
            var exception = new TracingException("TimelineService.SaveTimelineHours");
            var info = new List<string>
                {
                    $"Now: {_dateTimeProviderService.Now}",
                    "asTimelinesToSync: " + (asTimelinesToSync != null ? Newtonsoft.Json.JsonConvert.SerializeObject(asTimelinesToSync) : null),
                    "ncTimelinesToSync: " + (ncTimelinesToSync != null ? Newtonsoft.Json.JsonConvert.SerializeObject(ncTimelinesToSync) : null),
                    "asTimelines: " + (asTimelines != null ? Newtonsoft.Json.JsonConvert.SerializeObject(asTimelines) : null),
                    "timelinesToCalculateNCs: " + (timelinesToCalculateNCs != null ? Newtonsoft.Json.JsonConvert.SerializeObject(timelinesToCalculateNCs) : null),
                };
            _appCenterReporterService.ReportTrace(exception, info);
                
            return null;
        }

        /// <summary>
        /// Returns an empty DataToSync when the comment matches the stored one. Otherwise it stores
        /// the comment with a new comment stamp and returns the stored day in DailyComment.
        /// </summary>
        public async Task<DataToSync?> SaveTimelineComment(Timeline timeline, bool isSoftSave)
        {
            DataToSync dataToSync;

            return await Task.Run(() =>
            {
                dataToSync = new DataToSync();

                var dbTimeline = _timelineRepository.Get(timeline.Date.ToTimelineDataObjectKey()).ToTimeline();
                if (timeline.CommentHasChanged(dbTimeline))
                {
                    // A null comment is stored as an empty string.
                    dbTimeline.Comment = timeline?.Comment ?? "";
                    dbTimeline.DailyCommentLastUpdated = _dateTimeProviderService.UtcNow.UtcDateTime;
                    _timelineRepository.InsertOrUpdate(dbTimeline.ToDataObject());
                    dataToSync.DailyComment = dbTimeline;
                }

                return dataToSync;
            });
        }

        /// <summary>
        /// Marks every stored timeline in the inclusive range as SignedOff on a thread-pool thread.
        /// Once the status is no longer valid, SaveTimelineHours skips those days.
        /// </summary>
        public async Task LockTimelines(DateTime from, DateTime to)
        {
            await Task.Run(() =>
            {
                var timelines = GetTimelines(from, to);
                foreach (var timeline in timelines)
                {
                    timeline.ValidationStatus = ValidationStatus.SignedOff;
                    _timelineRepository.InsertOrUpdate(timeline.ToDataObject());
                }
            });
        }

        /// <summary>
        /// Reverses LockTimelines for the inclusive range by setting NotSignedOff on each stored
        /// day.
        /// </summary>
        public void UnlockTimelines(DateTime from, DateTime to)
        {
            var timelines = GetTimelines(from, to);
            foreach (var timeline in timelines)
            {
                timeline.ValidationStatus = ValidationStatus.NotSignedOff;
                _timelineRepository.InsertOrUpdate(timeline.ToDataObject());
            }
        }

        /// <summary>
        /// Always throws MethodAccessException, so open segments are never computed here.
        /// </summary>
        public OpenSegment? CalculateOpenSegment(Timeline timeline)
        {
            throw new MethodAccessException("This method should never be executed. Use TimelineCacheService.CalculateOpenSegment() instead.");
        }
    }
}
