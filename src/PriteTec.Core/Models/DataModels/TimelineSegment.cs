/*
 * One time range with a work type. The factories reject empty or reversed ranges by returning null
 * instead of a segment, so callers must check for null.
 */
using Newtonsoft.Json;
using System;

namespace PriteTec.Core.Models.DataModels
{
    public class TimelineSegment
    {
        [JsonProperty]
        public DateTime StartDateTime { get; private set; }
        [JsonProperty]
        public DateTime EndDateTime { get; private set; }

        [JsonIgnore]
        public TimeSpan StartTime => StartDateTime.TimeOfDay;
        [JsonIgnore]
        public TimeSpan EndTime => EndDateTime - StartDateTime.Date;
        [JsonIgnore]
        public TimeSpan Range => EndDateTime - StartDateTime;
        [JsonIgnore]
        public string WorkType { get; private set; } = "Work";

        public static TimelineSegment Create(DateTime startDateTime, DateTime endDateTime, string workType)
        {
            if (endDateTime <= startDateTime)
                return null;

            return new TimelineSegment { StartDateTime = startDateTime, EndDateTime = endDateTime, WorkType = workType };
        }

        public static TimelineSegment CreateWork(DateTime startDateTime, DateTime endDateTime)
        {
            if (endDateTime <= startDateTime)
                return null;

            return new TimelineSegment { StartDateTime = startDateTime, EndDateTime = endDateTime, WorkType = "Work" };
        }
    }
}
