/*
 * Handles messages pushed from the server to the app, selected by a type string. Action messages
 * (kill switch, schedule and work-history changes) send the user to the logout or login page. Data
 * messages merge server hour records, daily comments and timesheet sign-off states into local
 * timelines through ITimelineService. Stored values are only overwritten where the last-updated
 * timestamps allow it. After a data message, the UI is refreshed according to the current page
 * name. Exceptions raised while handling any message are reported as traces and not rethrown.
 */
using Newtonsoft.Json;
using PriteTec.Core.Exceptions;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Sync.Model.Payloads;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriteTec.Core.Services
{
    public class UpdateService : IUpdateService
    {
        private readonly ITimelineService _timelineService;
        private readonly ISeafarerService _seafarerService;
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly IMessagingService _messagingService;
        private readonly IPackageService _packageService;
        private readonly IAppCenterReporterService _appCenterReporterService;

        public UpdateService(ITimelineService timelineService, ISeafarerService seafarerService,
            IDateTimeProviderService dateTimeProviderService, IMessagingService messagingService, 
            IPackageService packageService, IAppCenterReporterService appCenterReporterService)
        {
            _timelineService = timelineService;
            _seafarerService = seafarerService;
            _dateTimeProviderService = dateTimeProviderService;
            _messagingService = messagingService;
            _packageService = packageService;
            _appCenterReporterService = appCenterReporterService;
        }
        
        /// <summary>
        /// Entry point for inbound messages. Type names not listed below are ignored without error.
        /// </summary>
        public void ProcessInboundMessages(string type, object data)
        {
            try
            {
                switch (type)
                {
                    case "KillSwitch":
                    case "ScheduleUpdated":
                    case "WorkHistoryUpdated":
                    case "WorkHistoryDeleted":
                        ProcessAction(type, data);
                        break;
                    case "HourRecordUpdated":
                    case "DailyCommentUpdated":
                    case "TimesheetSignOffRequestV2":
                    case "TimesheetSignOffRevokeV2":
                    case "TimesheetSignOffWithdrawV2":
                    case "TimesheetSignOffAcceptV2":
                        ProcessDataUpdate(type, data);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The failing type and the raw payload text are attached to the trace, and the
                // exception is not rethrown to the caller.
                TracingException exception = new TracingException("ProcessInboundMessages", ex);
                var attachments = new List<string>
                {
                    $"type: {type}",
                    $"data: {(data != null ? data.ToString() : "null")}"
                };
                _appCenterReporterService.ReportTrace(exception, attachments);
            }
        }

        void ProcessAction(string type, object data)
        {
            switch (type)
            {
                case "KillSwitch":
                    ProcessKillSwitch(data);
                    break;
                case "ScheduleUpdated":
                    ProcessScheduleUpdated(data);
                    break;
                case "WorkHistoryUpdated":
                case "WorkHistoryDeleted":
                    // Work-history changes go straight to the login page, without the alert shown
                    // for schedule updates.
                    ProcessScheduleUpdate();
                    break;
            }
        }

        void ProcessDataUpdate(string type, object data)
        {
            // Sign-off messages map to statuses this way: Request to SignedOff, Revoke and
            // Withdraw to NotSignedOff, and Accept to FullyValidated. Each one covers the
            // timesheet matching the message's date range.
            switch (type)
            {
                case "HourRecordUpdated":
                    UpdateHourRecord(data);
                    break;
                case "DailyCommentUpdated":
                    UpdateDailyComment(data);
                    break;
                case "TimesheetSignOffRequestV2":
                    var timesheetSignOffRequest = JsonConvert.DeserializeObject<TimesheetSignOffRequest>(data.ToString());
                    UpdateTimesheetSignOff(timesheetSignOffRequest.DateRange, ValidationStatus.SignedOff);
                    break;
                case "TimesheetSignOffRevokeV2":
                    var timesheetSignOffRevocation = JsonConvert.DeserializeObject<TimesheetSignOffRevocation>(data.ToString());
                    UpdateTimesheetSignOff(timesheetSignOffRevocation.DateRange, ValidationStatus.NotSignedOff);
                    break;
                case "TimesheetSignOffWithdrawV2":
                    var timesheetSignOffWithdrawal = JsonConvert.DeserializeObject<TimesheetSignOffWithdrawal>(data.ToString());
                    UpdateTimesheetSignOff(timesheetSignOffWithdrawal.DateRange, ValidationStatus.NotSignedOff);
                    break;
                case "TimesheetSignOffAcceptV2":
                    var timesheetSignOffAcceptance = JsonConvert.DeserializeObject<TimesheetSignOffAcceptance>(data.ToString());
                    UpdateTimesheetSignOff(timesheetSignOffAcceptance.DateRange, ValidationStatus.FullyValidated);
                    break;
            }

            // List pages are reloaded in place. Detail and editing pages are popped first and then
            // the page below is reloaded. Any other page is left as it is.
            if (_messagingService.CurrentPage == "Today"
                || _messagingService.CurrentPage == "Dashboard"
                || _messagingService.CurrentPage == "Time Entry"
                || _messagingService.CurrentPage == "Timesheets")
            {
                _messagingService.ReloadCurrentPage(this);
            }
            else if (_messagingService.CurrentPage == "Switch Open Timeline Segment" 
                || _messagingService.CurrentPage == "Create Segment"
                || _messagingService.CurrentPage == "Edit Segment"
                || _messagingService.CurrentPage == "NC's Detail"
                || _messagingService.CurrentPage == "NC Days Calendar Month Detail"
                || _messagingService.CurrentPage == "Timesheet Details"
                || _messagingService.CurrentPage == "NC's Detail")
            {
                _messagingService.PopModalPage(this);
                _messagingService.ReloadCurrentPage(this);
            }
        }

        void ProcessKillSwitch(object data)
        {
            // Only the device whose id, looked up by the seafarer's email, equals AffectedDeviceId
            // is logged out. Other devices ignore the message.
            var killSwitch = JsonConvert.DeserializeObject<KillSwitch>(data.ToString());
            if (_packageService.GetDeviceId(_seafarerService.Email) == killSwitch.AffectedDeviceId)
            {
                _messagingService.DisplayAlert("System Alert", "There was a technical problem with your account and you have to logout. Please contact support", "Logout");
                NavigateToPage("Logout");
            }
        }

        void ProcessScheduleUpdated(object data)
        {
            // The received schedule replaces the stored schedules as a one-item list. The user is
            // alerted and then sent to the login page.
            var schedule = JsonConvert.DeserializeObject<CrewSchedule>(data.ToString());
            _seafarerService.SetSchedules(new[] { schedule.ToAPISchedule() }.ToList());
            _messagingService.DisplayAlert(Labels.UpdateService.ScheduleUpdatedAlert.Title, Labels.UpdateService.ScheduleUpdatedAlert.Message, "Close");
            ProcessScheduleUpdate();
        }

        void ProcessScheduleUpdate()
        {
            NavigateToPage("Login");
        }

        /// <summary>
        /// Both the logout and the login navigation in this class go through this virtual method,
        /// so a subclass can intercept them.
        /// </summary>
        protected virtual void NavigateToPage(string page)
        {
            _messagingService.NavigateToPage(this, page);
        }

        void UpdateHourRecord(object data)
        {
            // A payload that deserializes to null is ignored.
            var hourRecordUpdate = JsonConvert.DeserializeObject<HourRecordUpdate>(data.ToString());

            if (hourRecordUpdate == null)
            {
                return;
            }

            // Only the first altered session's date is tested. If it lies after today's date, the
            // whole update is dropped, including its non-conformities.
            var maxDate = hourRecordUpdate.AlteredSessions.Select(x => x.OccurredOn).FirstOrDefault();

            if (maxDate != null && maxDate > _dateTimeProviderService.DateNow)
            {
                return;
            }

            // Dates come from both altered sessions and non-conformity test dates, so a day with
            // only NC changes is still updated.
            var datesAlteredSessions = hourRecordUpdate.AlteredSessions
                .Select(x => x.OccurredOn).Union(hourRecordUpdate.NonConformities.Select(x => x.TestDate)).Distinct();

            foreach (var date in datesAlteredSessions)
            {
                var timeline = _timelineService.GetTimeline(date);

                if (timeline.ValidationStatus.IsNotValid())
                {
                    return; // Immediately return because the signing off backend logic will take care of changing work sessions and NCs.
                }

                // Segments are replaced only when the server copy is at least as new as the local
                // one. If local is 10:00 UTC and the server copy is 09:00, local segments stay.
                // With no session for the date, the stamp is MinValue, so only never-edited days
                // are overwritten.
                var alteredSession = hourRecordUpdate.AlteredSessions.FirstOrDefault(x => x.OccurredOn == date);
                var segmentLastUpdated = alteredSession?.Modified.ToUniversalTime() ?? DateTimeOffset.MinValue;
                if (timeline.TimeEntryLastUpdated <= segmentLastUpdated)
                {
                    timeline.WorkSegments = alteredSession?.ToTimelineSegments(timeline.Date);
                    timeline.TimeEntryLastUpdated = segmentLastUpdated;
                }

                var updatedAt = hourRecordUpdate?.NonConformities.Where(x => x.TestDate == date).Select(x => x.Modified);
                // The NC stamp is the latest Modified among this date's NC records in UTC, or
                // MinValue when none exist.
                var ncLastUpdated = (updatedAt != null && updatedAt.Any()) ? updatedAt.Max().ToUniversalTime() : DateTimeOffset.MinValue;
                var nonConformities = hourRecordUpdate.NonConformities.FirstOrDefault(x => x.TestDate == date);
                var ncs = nonConformities?.NonConformities.Select(nc =>
                                new NC
                                {
                                    NonConformityType = nc.NonConformityType.ToModelNonConformityType(),
                                    OccurredOn = nc.OccurredOn,
                                    StartDateTime = nc.StartDateTime,
                                    EndDateTime = nc.EndDateTime,
                                    Fatal = nc.Fatal,
                                    MinTotalSevenDayException = nc.MinTotalSevenDayException,
                                    ZenlelinExceptionCandidate = nc.ZenlelinExceptionCandidate
                                })
                                .ToList() ?? new List<NC>();
                // Unlike segments, non-conformities are replaced without a timestamp check. A date
                // with no NC record gets an empty list.
                timeline.NCs = ncs.ToList();
                timeline.NCsLastUpdated = ncLastUpdated;

                _timelineService.UpdateTimeline(timeline);
            }
        }

        void UpdateDailyComment(object data)
        {
            // A null payload, a day whose status is not valid, or an older server comment leaves
            // the local comment unchanged.
            var dailyComment = JsonConvert.DeserializeObject<DailyComment>(data.ToString());

            if (dailyComment == null)
            {
                return;
            }

            var timeline = _timelineService.GetTimeline(dailyComment.Dated);

            if (timeline.ValidationStatus.IsNotValid())
            {
                return;
            }

            var dailyCommentLastUpdated = dailyComment.Modified.ToUniversalTime();

            // Only a strictly newer local stamp blocks the update. Equal timestamps let the server
            // text overwrite the local one.
            if (timeline.DailyCommentLastUpdated > dailyCommentLastUpdated)
            {
                return;
            }

            timeline.Comment = dailyComment.Text;
            timeline.DailyCommentLastUpdated = dailyCommentLastUpdated;
            _timelineService.UpdateTimeline(timeline);
        }

        private void UpdateTimesheetSignOff(PriteTec.Sync.Model.Common.DateRange dateRange, ValidationStatus validationStatus)
        {
            // The timesheet is matched on its start date and its sign-off end date, both compared
            // exactly with the message's range.
            var timesheet = _seafarerService.GetAllTimesheets()
                .FirstOrDefault(r => r.StartDate == dateRange.FromDate && r.SignOffEndDate == dateRange.ToDate);
            
            // Unlike the backend, we only need one timesheet to be updated. Child's timelines are also updated accordingly.
            if (timesheet == null)
            {
                return; // It doesn't make sense to update a nonexistent signed-off timesheet.
            }

            // The updated timesheet is rebuilt from StartDate and EndDate, and its timelines are
            // taken from StartDate to EndDate inclusive.
            _seafarerService.UpdateTimesheet(new Timesheet(timesheet.StartDate, timesheet.EndDate, validationStatus));

            var timelines = _timelineService.GetTimelines(timesheet.StartDate, timesheet.EndDate);
            foreach (var timeline in timelines)
            {
                timeline.ValidationStatus = validationStatus;
                _timelineService.UpdateTimeline(timeline);
            }
        }
    }
}
