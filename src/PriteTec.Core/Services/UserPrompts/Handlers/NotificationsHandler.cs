/*
 * Recalculates the app's scheduled notifications as one step of the user-prompt chain. With an
 * active sea service, it loads the timelines from today through two days ahead and works out
 * today's open segment and the moment to check from. Unless a non-conformity is already in
 * progress, it asks for the next predicted one. It then hands the timelines, the open segment and
 * the prediction to the notification service. Without an active sea service it clears every
 * notification. It never sets CanContinue to false, so later receivers still run, and it reports
 * exceptions as a trace instead of throwing them.
 */
using PriteTec.Core.Exceptions;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PriteTec.Core.Services.UserPrompts.Handlers
{
    public class NotificationsHandler : INotificationsHandler
    {
        private readonly ITimelineService _timelineService;
        private readonly IComplianceService _complianceService;
        private readonly INotificationService _notificationService;
        private readonly ISeafarerService _seafarerService;
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly IAppCenterReporterService _appCenterReporterService;

        public NotificationsHandler(ITimelineService timelineService, IComplianceService complianceService, INotificationService notificationService, ISeafarerService seafarerService, IDateTimeProviderService dateTimeProviderService, IAppCenterReporterService appCenterReporterService)
        {
            _timelineService = timelineService;
            _complianceService = complianceService;
            _notificationService = notificationService;
            _seafarerService = seafarerService;
            _dateTimeProviderService = dateTimeProviderService;
            _appCenterReporterService = appCenterReporterService;
        }

        /// <summary>
        /// Always allows notifying, which is why Handle passes null: no stored prompt is read.
        /// </summary>
        public Task<bool> CanNotify(UserPrompt userPrompt)
        {
            return Task.FromResult(true);
        }

        public async Task Handle(UserPromptNotificationFlow flow)
        {
            try
            {
                if (await CanNotify(null))
                {
                    var seafarer = _seafarerService.GetSeafarer();

                    var hasActiveSeaService = seafarer.HasActiveSeaService(_dateTimeProviderService.DateNow);
                    if (hasActiveSeaService)
                    {
                        var timelinesTodayAndTomorrow = _timelineService.GetTimelines(_dateTimeProviderService.DateNow, _dateTimeProviderService.DateNow.AddDays(2));
                        var timeline = timelinesTodayAndTomorrow.FirstOrDefault(t => t.Date == _dateTimeProviderService.DateNow);
                        var openSegment = _timelineService.CalculateOpenSegment(timeline);

                        var checkFrom = _dateTimeProviderService.NowRounded;
                        // If the open segment is a work period that starts later than now,
                        // checking starts there. At 08:30 with work starting at 09:00, the check
                        // runs from 09:00.
                        if (openSegment.WorkType == "Work" && openSegment.Start > _dateTimeProviderService.NowRounded)
                        {
                            checkFrom = openSegment.Start;
                        }

                        // Compliance is checked over the full history, not only the two-day
                        // window.
                        var timelines = _timelineService.GetTimelines(DateTime.MinValue, DateTime.MaxValue);

                        DateTime? nextNonConformity = null;
                        // If a non-conformity already covers the check time, nextNonConformity
                        // stays null and no prediction is requested.
                        var hasTimelineTodayNc = timeline.NCs.Any(nc => nc.StartDateTime <= checkFrom && nc.EndDateTime >= checkFrom);
                        if (!hasTimelineTodayNc)
                        {
                            nextNonConformity = await _complianceService.CheckForNextNonConformity(timelines, checkFrom);
                        }

                        _notificationService.RecalculateNotifications(timelinesTodayAndTomorrow, openSegment, nextNonConformity);
                    }
                    else
                    {
                        _notificationService.RemoveAllNotifications();
                    }
                }
            }
            catch (Exception ex)
            {
                var tracingException = new TracingException(nameof(NotificationsHandler), ex);
                // The literal "null" is logged when no timelines come back.
                var timelineTodayAndTomorrowJsonSerialized = "null";
                try
                {
                    var timelinesTodayAndTomorrow = _timelineService.GetTimelines(_dateTimeProviderService.DateNow, _dateTimeProviderService.DateNow.AddDays(2));
                    if (timelinesTodayAndTomorrow != null)
                    {
                        timelineTodayAndTomorrowJsonSerialized = Newtonsoft.Json.JsonConvert.SerializeObject(timelinesTodayAndTomorrow);
                    }
                }
                catch (Exception exe)
                {
                    // If reloading or serializing fails, the exception text is logged in place of
                    // the timelines.
                    timelineTodayAndTomorrowJsonSerialized = exe?.ToString();
                }

                var errorMessages = new List<string>
                {
                    $"Now: {_dateTimeProviderService.Now}",
                    $"timelines: {timelineTodayAndTomorrowJsonSerialized}"
                };

                _appCenterReporterService.ReportTrace(tracingException, errorMessages);
            }
        }
    }
}
