/*
 * Reads, stores, locks and unlocks timelines by date range, and saves hours or comments as
 * DataToSync. It also works out a timeline's open segment.
 */
using PriteTec.Core.Models.DataModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PriteTec.Core.Services;

public interface ITimelineService
{
    Timeline GetTimeline(DateTime date);
    List<Timeline> GetTimelines(DateTime from, DateTime to);
    void SetTimelines(List<Timeline> timelines);
    void UpdateTimeline(Timeline timeline);
    void DeleteTimelines();
    /// <summary>
    /// isSoftSave defaults to false here but must be passed to SaveTimelineComment.
    /// </summary>
    Task<DataToSync> SaveTimelineHours(List<Timeline> asTimelines, bool isSoftSave = false);
    Task<DataToSync> SaveTimelineComment(Timeline timeline, bool isSoftSave);
    /// <summary>
    /// Locking is asynchronous while unlocking is synchronous.
    /// </summary>
    Task LockTimelines(DateTime from, DateTime to);
    void UnlockTimelines(DateTime from, DateTime to);
    OpenSegment CalculateOpenSegment(Timeline timeline);
}
