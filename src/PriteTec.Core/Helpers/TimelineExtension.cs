/*
 * Detects edits between timelines and turns day schedules into ordered timeline segments. Work
 * timings become Work segments, and a work state lying inside a segment splits it into Work, Other
 * and Work pieces through the private GetTimelineSegments. GetAllSegments fills the rest of the
 * day with Rest, and recorded Work segments are merged where they touch or overlap.
 * GetTotalWorkTime sums the worked minutes up to a given moment.
 */
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Core.Models.DataModels;
using PriteTec.Sync.Model.Payloads;
using System;
using System.Collections.Generic;
using System.Linq;
using CrewSchedule = PriteTec.Sync.Model.Payloads.CrewSchedule;
using WorkState = PriteTec.Api.Mobile.Client.Contracts.WorkState;
using WorkTiming = PriteTec.Api.Mobile.Client.Contracts.WorkTiming;

namespace PriteTec.Core.Helpers
{
    public static class TimelineExtension
    {
        /// <summary>
        /// True if the comment, the work segments or the non-conformities differ; each check
        /// accepts null timelines.
        /// </summary>
        public static bool TimelineHasChanged(this Timeline t1, Timeline t2)
        {
            return t1.CommentHasChanged(t2) || t1.ScheduleHasChanged(t2) || NonConformitiesHaveChanged(t1?.NCs, t2?.NCs);
        }

        public static bool CommentHasChanged(this Timeline t1, Timeline t2)
        {
            // Null and empty comments count as equal, so "" against null gives false, while any
            // other difference gives true.
            return string.IsNullOrEmpty(t2?.Comment)
                ? !string.IsNullOrEmpty(t1?.Comment)
                : t1?.Comment != t2?.Comment;
        }

        public static bool ScheduleHasChanged(this Timeline t1, Timeline t2)
        {
            if (t2 is null && t1 is null)
            {
                return false;
            }

            // Any() reached through ?. yields null for a missing timeline or list, so a null list
            // against an empty one counts as a change.
            var t2SegmentsInitialized = t2?.WorkSegments?.Any();
            var t1SegmentsInitialized = t1?.WorkSegments?.Any();
            if (t2SegmentsInitialized != t1SegmentsInitialized)
            {
                return true;
            }

            if (t2?.WorkSegments?.Count != t1?.WorkSegments?.Count)
            {
                return true;
            }

            // Segments are compared by index on start, end and type only, so identical segments in
            // another order count as changed. The equal counts make the indexing safe.
            for (var i = 0; i < (t1?.WorkSegments?.Count ?? 0); i++)
            {
                if (t2.WorkSegments[i].StartTime != t1.WorkSegments[i].StartTime
                    || t2.WorkSegments[i].EndTime != t1.WorkSegments[i].EndTime
                    || t2.WorkSegments[i].WorkType != t1.WorkSegments[i].WorkType)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool NonConformitiesHaveChanged(this Timeline t, IEnumerable<NC> ncs)
        {
            // Both null short-circuits to no change; otherwise the collection overload decides.
            if (t?.NCs == null && ncs == null)
            {
                return false;
            }

            return NonConformitiesHaveChanged(t?.NCs, ncs);
        }

        /// <summary>
        /// Null and empty count as equal. Matching ignores order and multiplicity: after the count
        /// check, a change means some entry of ncs2 has no field-equal entry in ncs1. So {A, B}
        /// against {A, A} reports no change.
        /// </summary>
        public static bool NonConformitiesHaveChanged(this IEnumerable<NC> ncs1, IEnumerable<NC> ncs2)
        {
            if ((ncs1 == null || ncs1.Any() == false)
                && (ncs2 == null || ncs2.Any() == false))
            {
                return false;
            }

            if (ncs1 == null || ncs2 == null)
            {
                return true;
            }

            if (ncs2.Count() != ncs1.Count())
            {
                return true;
            }

            return ncs2.Any() && ncs2.Any(snc => ncs1.Any(rnc => rnc.NonConformityIsEqual(snc)) == false);
        }

        public static List<TimelineSegment> GetAllSegments(this List<TimelineSegment> workSegments, DateTime date)
        {
            // Starts from one Rest segment for the whole day. Each work segment, in start order,
            // is carved out of the segment that contains its end, and the leftover pieces keep
            // that segment's type. Example: work 08:00–12:00 gives Rest to 08:00, Work
            // 08:00–12:00, and Rest from 12:00 to the end of the day.
            var segments = new List<TimelineSegment> { TimelineSegment.Create(date.Date, date.Date.AddDays(1), "Rest") };

            if (workSegments != null)
            {
                foreach (var workSegment in workSegments.OrderBy(s => s.StartTime))
                {
                    // First throws InvalidOperationException if no segment contains this end time.
                    var segment = segments.First(s => s.EndTime >= workSegment.EndTime && s.StartTime <= workSegment.EndTime);
                    if ((workSegment.StartTime - segment.StartTime).TotalMinutes > 0)
                    {
                        var earlierSegment = TimelineSegment.Create(date.Add(segment.StartTime), date.Add(workSegment.StartTime), segment.WorkType);
                        segments.Add(earlierSegment);
                    }

                    if ((segment.EndTime - workSegment.EndTime).TotalMinutes > 0)
                    {
                        var laterSegment = TimelineSegment.Create(date.Add(workSegment.EndTime), date.Add(segment.EndTime), segment.WorkType);
                        segments.Add(laterSegment);
                    }

                    segments.Remove(segment);
                    segments.Add(TimelineSegment.CreateWork(date.Add(workSegment.StartTime), date.Add(workSegment.EndTime)));
                }
            }

            return new List<TimelineSegment>(segments.OrderBy(s => s.StartTime));
        }

        public static List<TimelineSegment> GetTimelineSegments(DateTime date, IEnumerable<WorkTiming> workTimings, IEnumerable<WorkState> workStates)
        {
            // .Value throws InvalidOperationException if a start or end is null. An end equal to
            // Midnight becomes Midnight24, and every state becomes an Other segment whatever its
            // State.
            var workPeriods = workTimings.Select(x => TimelineSegment.CreateWork(date.Add(x.StartTime.Value), date.Add(x.EndTime.Value.ToEndOfDay())));
            var workState = workStates.Select(x => TimelineSegment.Create(date.Add(x.StartTime.Value), date.Add(x.EndTime.Value.ToEndOfDay()), "Other"));

            return GetTimelineSegments(workPeriods, workState);
        }

        public static List<TimelineSegment> ToTimelineSegments(this AlteredSession alteredSession, DateTime date)
        {
            // A null session gives null sequences, which the private builder turns into an empty
            // list.
            var workPeriods = alteredSession?.WorkTimings?.Select(x => TimelineSegment.CreateWork(date.Add(x.StartTime), date.Add(x.EndTime.ToEndOfDay())));
            var workState = alteredSession?.WorkStates.Select(x => TimelineSegment.Create(date.Add(x.StartTime), date.Add(x.EndTime.ToEndOfDay()), "Other"));

            return GetTimelineSegments(workPeriods, workState).ToList();
        }

        public static List<TimelineSegment> GetValidatedRecordedSegments(this List<TimelineSegment> segments)
        {
            var validatedSegments = new List<TimelineSegment>();
            if (segments != null)
            {
                // Only Work segments are kept. In start order, each is merged into an earlier
                // result whose span contains its start, with both ends inclusive, so touching
                // spans join: 08:00–10:00 and 10:00–12:00 become 08:00–12:00.
                var workSegments = segments.Where(s => s.WorkType == "Work").OrderBy(s => s.StartDateTime);
                foreach (var segment in workSegments)
                {
                    var conflictingSegment = validatedSegments.FirstOrDefault(s => s.StartDateTime <= segment.StartDateTime && s.EndDateTime >= segment.StartDateTime && s.WorkType == segment.WorkType);
                    if (conflictingSegment != null)
                    {
                        validatedSegments.Remove(conflictingSegment);
                        var start = conflictingSegment.StartDateTime < segment.StartDateTime ? conflictingSegment.StartDateTime : segment.StartDateTime;
                        var end = conflictingSegment.EndDateTime > segment.EndDateTime ? conflictingSegment.EndDateTime : segment.EndDateTime;
                        var newTimelineSegment = TimelineSegment.CreateWork(start, end);
                        validatedSegments.Add(newTimelineSegment);
                    }
                    else
                    {
                        validatedSegments.Add(segment);
                    }
                }
            }

            return validatedSegments;
        }

        public static TimeSpan GetTotalWorkTime(this Timeline timeline, DateTime limit)
        {
            // Takes the first AllSegments entry that contains limit, with both ends inclusive, and
            // First throws if none does. Its start is never after limit, so openSegmentStartTime
            // is that start.
            var openSegment = timeline.AllSegments.First(s => s.StartDateTime <= limit && s.EndDateTime >= limit);
            var openSegmentStartTime = limit > openSegment.StartDateTime ? openSegment.StartDateTime : limit;
            // Adds work segments that end before the open segment to the elapsed part of the open
            // segment, if that part is Work. Example: Work 06:00–07:00, Rest 07:00–08:00, Work
            // 08:00–12:00 and limit 10:30 give 60 + 150 minutes, which is 3h30.
            var fullSegments = timeline.WorkSegments.Where(s => s.EndDateTime <= openSegmentStartTime).Sum(s => s.Range.TotalMinutes);
            var lastSegmentTime = openSegment.WorkType == "Work" ? (limit - openSegmentStartTime).TotalMinutes : 0;
            var start = timeline.AllSegments.FirstOrDefault(s => s.StartDateTime <= openSegmentStartTime && s.EndDateTime > openSegmentStartTime);

            if (start.WorkType == "Work")
            {
                lastSegmentTime += (openSegmentStartTime - start.StartDateTime).TotalMinutes;
            }

            return TimeSpan.FromMinutes(fullSegments + (lastSegmentTime > 0 ? lastSegmentTime : 0));
        }

        static List<TimelineSegment> GetTimelineSegments(IEnumerable<TimelineSegment> workTimings, IEnumerable<TimelineSegment> workStates)
        {
            var workPeriods = workTimings != null ? workTimings.ToList() : new List<TimelineSegment>();
            foreach (var workState in workStates ?? Enumerable.Empty<TimelineSegment>())
            {
                // Only the first segment wholly containing the state is split, and a state outside
                // every segment is dropped. Example: Work 08:00–17:00 with a state at 12:00–13:00
                // gives Work 08:00–12:00, Other 12:00–13:00 and Work 13:00–17:00.
                var workPeriod = workPeriods.FirstOrDefault(s => s.StartTime <= workState.StartTime && s.EndTime >= workState.EndTime);
                if (workPeriod != null)
                {
                    workPeriods.Remove(workPeriod);
                    if (workPeriod.StartTime < workState.StartTime)
                    {
                        workPeriods.Add(TimelineSegment.CreateWork(workPeriod.StartDateTime, workState.StartDateTime));
                    }
                    if (workPeriod.EndTime > workState.EndTime)
                    {
                        workPeriods.Add(TimelineSegment.CreateWork(workState.EndDateTime, workPeriod.EndDateTime));
                    }
                    workPeriods.Add(TimelineSegment.Create(workState.StartDateTime, workState.EndDateTime, "Other"));
                }
            }

            return workPeriods.OrderBy(s => s.StartDateTime).ToList();
        }

        static bool NonConformityIsEqual(this NC t1, NC t2)
        {
            // Equality is field-wise over these seven properties; any other NC property is ignored
            // when matching.
            return t1.OccurredOn == t2.OccurredOn
                && t1.StartDateTime == t2.StartDateTime
                && t1.EndDateTime == t2.EndDateTime
                && t1.NonConformityType == t2.NonConformityType
                && t1.Fatal == t2.Fatal
                && t1.MinTotalSevenDayException == t2.MinTotalSevenDayException
                && t1.ZenlelinExceptionCandidate == t2.ZenlelinExceptionCandidate;
        }
    }
}
