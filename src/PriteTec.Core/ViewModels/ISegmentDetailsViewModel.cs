/*
 * Read-only date, work segments, open segment and selected segment for a segment details view.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PriteTec.Core.Models.DataModels;

namespace PriteTec.Core.ViewModels
{
    public interface ISegmentDetailsViewModel
    {
        DateTime SegmentDetailsDate { get; }
        List<TimelineSegment> SegmentDetailsWorkSegments { get; }
        OpenSegment SegmentDetailsOpenSegment { get; }
        TimelineSegment SegmentDetailsSelectedSegment { get; }

        /// <summary>
        /// Returns the edited work segments to the owning view model asynchronously.
        /// </summary>
        Task UpdateWorkSegments(List<TimelineSegment> workSegments);
    }
}
