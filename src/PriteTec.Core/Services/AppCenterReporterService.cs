/*
 * Sends crash reports and analytics events through the App Center Crashes and Analytics APIs, and
 * tags each report with the current seafarer's email and the app version. The shorter
 * ReportException overloads and ReportTrace all end in the three-argument overload. That overload
 * merges metadata, turns the exception and the text attachments into attachment logs, and then
 * reports the exception. TrackEvent passes its event straight to Analytics, using the enum name as
 * the event name.
 */
using PriteTec.Core.Exceptions;
using PriteTec.Core.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;


namespace PriteTec.Core.Services
{
    public class AppCenterReporterService : IAppCenterReporterService
    {
        private readonly IPackageService _packageService;
        private readonly ISeafarerService _seafarerService;

        public AppCenterReporterService(
            IPackageService packageService,
            ISeafarerService seafarerService)
        {
            _packageService = packageService;
            _seafarerService = seafarerService;
        }

        public void ReportException(Exception exception)
        {
            ReportException(exception, null);
        }

        public void ReportException(Exception exception, List<string> attachments)
        {
            ReportException(exception, attachments, null);
        }

        /// <summary>
        /// The caller's properties are added to Username and AppVersion with Add, so a key equal to
        /// either of them throws here before anything is reported.
        /// </summary>
        public void ReportException(Exception exception, List<string> attachments, Dictionary<string, string> properties)
        {
            Dictionary<string, string> metaData = new Dictionary<string, string>()
                                                  {
                                                      {"Username", _seafarerService.Email},
                                                      {"AppVersion", _packageService.AppVersion}
                                                  };
            if (properties != null)
            {
                foreach (var item in properties)
                {
                    metaData.Add(item.Key, item.Value);
                }
            }

            // The exception text becomes exception.txt. Each non-empty attachment keeps its
            // original position in its name, so ["a", "", "c"] gives attachment_1.txt and
            // attachment_3.txt.
            List<ErrorAttachmentLog> errorAttachmentLogs = new List<ErrorAttachmentLog>();
            try
            {
                if (exception != null)
                {
                    errorAttachmentLogs.Add(ErrorAttachmentLog.AttachmentWithText(exception.ToString(), "exception.txt"));
                }

                if (attachments != null)
                {
                    for (var i = 0; i < attachments.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(attachments[i]))
                        {
                            errorAttachmentLogs.Add(ErrorAttachmentLog.AttachmentWithText(attachments[i], $"attachment_{i + 1}.txt"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // If building attachments fails, a separate TracingException is reported with
                // whatever attachments were built up to that point.
                Crashes.TrackError(new TracingException(nameof(ErrorAttachmentLog.AttachmentWithText), ex), metaData, errorAttachmentLogs.ToArray());
            }
            finally
            {
                // Runs whether or not attachment building failed, so the original exception is
                // still reported.
                Crashes.TrackError(exception, metaData, errorAttachmentLogs.ToArray());
            }
        }

        public void ReportTrace(TracingException exception, List<string> attachments, Dictionary<string, string> properties)
        {
            ReportException(exception, attachments, properties);
        }

        /// <summary>
        /// The event name is the TrackEventType enum name, and the properties are passed through
        /// unchanged.
        /// </summary>
        public void TrackEvent(TrackEventType trackEventType, Dictionary<string, string> properties)
        {
            Analytics.TrackEvent(trackEventType.ToString(), properties);
        }
    }
}
