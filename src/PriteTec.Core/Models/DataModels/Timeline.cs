/*
 * Stored record of one day: its date, work segments, comment, NCs, per-part last-updated stamps
 * and validation status. Instances come from Create or from deserialization; Date has a private
 * setter marked JsonProperty so that JSON can still restore it.
 */
using Newtonsoft.Json;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.Enums;
using System;
using System.Collections.Generic;

namespace PriteTec.Core.Models.DataModels
{
    public class Timeline
    {
        [JsonProperty]
        public DateTime Date { get; private set; }
        public List<TimelineSegment> WorkSegments { get; set; }
        public string Comment { get; set; }
        public List<NC> NCs { get; set; }
        public DateTimeOffset TimeEntryLastUpdated { get; set; }
        public DateTimeOffset NCsLastUpdated { get; set; }
        public DateTimeOffset DailyCommentLastUpdated { get; set; }
        public ValidationStatus ValidationStatus { get; set; }

        [JsonIgnore]
        public virtual List<TimelineSegment> AllSegments => WorkSegments.GetAllSegments(Date);

        public static Timeline Create(DateTime date, List<TimelineSegment> segments = null, List<NC> ncs = null, string comment = null, ValidationStatus validationStatus = ValidationStatus.NotUsed)
            => new Timeline(date, segments, ncs, comment, validationStatus);

        private Timeline() { }

        protected Timeline(DateTime date, List<TimelineSegment> workSegments, List<NC> ncs, string comment, ValidationStatus validationStatus)
        {
            Date = date.Date;
            // Given segments pass through GetValidatedRecordedSegments. A null segment list or NC
            // list becomes an empty one, and Date is cut to midnight.
            WorkSegments = workSegments?.GetValidatedRecordedSegments() ?? new List<TimelineSegment>();
            NCs = ncs ?? new List<NC>();
            Comment = comment;
            ValidationStatus = validationStatus;
        }

    }
}
