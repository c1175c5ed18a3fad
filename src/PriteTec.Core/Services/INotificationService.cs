/*
 * Recalculates notifications from timelines and the open segment, lists them or clears them.
 */
using PriteTec.Core.Models.DataModels;
using System;
using System.Collections.Generic;

namespace PriteTec.Core.Services;

public interface INotificationService
{
    bool CanNotify { get; set; }
    /// <summary>
    /// calculatedPossibleNC is nullable, so it may be absent.
    /// </summary>
    void RecalculateNotifications(List<Timeline> timelines, OpenSegment openSegment, DateTime? calculatedPossibleNC);
    List<Notification> GetAllNotifications();
    void RemoveAllNotifications();
}
