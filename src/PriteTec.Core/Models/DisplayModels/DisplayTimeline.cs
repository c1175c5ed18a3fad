/*
 * Mutable screen-side copy of a day's timeline. Unlike Timeline, it also carries scheduled
 * segments and keeps work segments exactly as given. ToTimeline hands the work segments, NCs,
 * comment and status to Timeline.Create, which applies its own validation; ScheduledSegments are
 * not carried over.
 */
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using System;
using System.Collections.Generic;

namespace PriteTec.Core.Models.DisplayModels
{
    public class DisplayTimeline
    {
        private DateTime? _date;

        /// <summary>
        /// Reading Date on an instance from Default throws, because _date is never set there.
        /// AllSegments checks _date first and returns an empty list instead.
        /// </summary>
        public DateTime Date { get => _date.Value; private set => _date = value; }
        public List<TimelineSegment> WorkSegments { get; set; }
        public string Comment { get; set; }
        public List<NC> NCs { get; set; }
        public ValidationStatus ValidationStatus { get; set; }
        public List<TimelineSegment> ScheduledSegments { get; private set; }
        public List<TimelineSegment> AllSegments => _date == null ? new List<TimelineSegment>() : WorkSegments.GetAllSegments(Date);

        public Timeline ToTimeline() => Timeline.Create(Date, WorkSegments, NCs, Comment, ValidationStatus);

        public static DisplayTimeline Default() => new DisplayTimeline();

        public static DisplayTimeline Create(DateTime date, List<TimelineSegment> workSegments = null, List<TimelineSegment> scheduledSegments = null, List<NC> ncs = null, string comment = null, ValidationStatus validationStatus = ValidationStatus.NotUsed)
            => new DisplayTimeline(date, workSegments, scheduledSegments, ncs, comment, validationStatus);

        private DisplayTimeline()
        {
            WorkSegments = new List<TimelineSegment>();
            NCs = new List<NC>();
        }

        private DisplayTimeline(DateTime date, List<TimelineSegment> workSegments, List<TimelineSegment> scheduledSegments, List<NC> recordedNCs, string comment, ValidationStatus validationStatus)
        {
            Date = date.Date;
            // Work segments are stored unvalidated and stay null when Create is called without
            // them. NCs, by contrast, fall back to an empty list.
            WorkSegments = workSegments;
            ScheduledSegments = scheduledSegments;
            NCs = recordedNCs ?? new List<NC>();
            Comment = comment;
            ValidationStatus = validationStatus;
        }
    }
}
