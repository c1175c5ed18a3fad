/*
 * Reports exceptions and traces, with optional attachments and string properties, and tracks
 * events tagged with a TrackEventType.
 */
using System;
using System.Collections.Generic;
using PriteTec.Core.Exceptions;
using PriteTec.Core.Models.Enums;

namespace PriteTec.Core.Services;

public interface IAppCenterReporterService
{
    void ReportException(Exception exception);
    void ReportException(Exception exception, List<string> attachments);
    void ReportException(Exception exception, List<string> attachments, Dictionary<string, string> properties);
    /// <summary>
    /// properties defaults to null, so callers may leave it out.
    /// </summary>
    void ReportTrace(TracingException exception, List<string> attachments,
        Dictionary<string, string> properties = null);
    void TrackEvent(TrackEventType trackEventType, Dictionary<string, string> properties);
}
