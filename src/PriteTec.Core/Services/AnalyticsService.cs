/*
 * Turns app actions into analytics events and hands each one to the injected
 * IAppCenterReporterService through its TrackEvent method, which is the only collaborator and the
 * only shared state. Every method builds a new string dictionary whose keys are TrackEventProperty
 * names and picks a TrackEventType as the event name. Several methods share one event type: the
 * Action property tells them apart, for example the Create, Delete, Edit and Cancel segment events
 * or the three timesheet events. Nothing is stored or returned, so calls can come in any order.
 * Some methods put placeholder text in place of null arguments.
 */
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using System;
using System.Collections.Generic;
using PriteTec.Core.Helpers;

namespace PriteTec.Core.Services
{
    public class AnalyticsService : IAnalyticsService
    {
        /// <summary>
        /// Sole sink for every event, set once by the constructor and never replaced.
        /// </summary>
        private readonly IAppCenterReporterService _appCenterReporterService;

        public AnalyticsService(IAppCenterReporterService appCenterReporterService)
        {
            _appCenterReporterService = appCenterReporterService;
        }

        /// <summary>
        /// pageName goes into the Page property unchanged, with no placeholder for null.
        /// </summary>
        public void PageLoad(string pageName)
        {

            _appCenterReporterService.TrackEvent(TrackEventType.PageLoad,
                                                 new Dictionary<string, string>
                                                 {
                                                     {TrackEventProperty.Page.ToString(), pageName}
                                                 });
        }

        /// <summary>
        /// A null name becomes an empty string, so the User property is always present.
        /// </summary>
        public void TimeEntryHourReelEdit(string userFullName)
        {
            _appCenterReporterService.TrackEvent(TrackEventType.TimeEntryHourReelEdit,
                                                 new Dictionary<string, string>()
                                                 {
                                                     {TrackEventProperty.User.ToString(), userFullName ?? string.Empty}
                                                 });
        }

        /// <summary>
        /// Times joins the action name and both TimeSpans in their default format, for example
        /// 08:00 to 12:30 gives "Create: 08:00:00-12:30:00".
        /// </summary>
        public void CreateTimeEntrySegment(TimeSpan startTime, TimeSpan endTime)
        {
            _appCenterReporterService.TrackEvent(TrackEventType.TimeEntrySegmentEdit,
                                                 new Dictionary<string, string>()
                                                 {
                                                     {TrackEventProperty.Action.ToString(), TrackEventAction.Create.ToString()},
                                                     {TrackEventProperty.Times.ToString(), $"{TrackEventAction.Create}: {startTime}-{endTime}"}
                                                 });
        }

        /// <summary>
        /// Logs the segment's own StartDateTime and EndDateTime in their default string form under
        /// the shared TimeEntrySegmentEdit event, tagged Delete. A null segment throws when its
        /// properties are read.
        /// </summary>
        public void DeleteTimeEntrySegment(TimelineSegment segmentToDelete)
        {
            _appCenterReporterService.TrackEvent(TrackEventType.TimeEntrySegmentEdit,
                                                 new Dictionary<string, string>()
                                                     {
                                                         {TrackEventProperty.Action.ToString(), TrackEventAction.Delete.ToString()},
                                                         {TrackEventProperty.Times.ToString(), $"{TrackEventAction.Delete}: {segmentToDelete.StartDateTime}-{segmentToDelete.EndDateTime}"}
                                                     });
        }

        /// <summary>
        /// Records the change as before and after, for example "Edit: &lt;old start&gt;-&lt;old
        /// end&gt; =&gt; &lt;new start&gt;-&lt;new end&gt;". The old values come from the original
        /// segment and the new ones from the edited TimeSpans.
        /// </summary>
        public void EditTimeEntrySegment(TimelineSegment originalTimelineSegment, TimeSpan editedStartTime, TimeSpan editedEndTime)
        {
            _appCenterReporterService.TrackEvent(TrackEventType.TimeEntrySegmentEdit,
                                                 new Dictionary<string, string>()
                                                 {
                                                     { TrackEventProperty.Action.ToString(), TrackEventAction.Edit.ToString() },
                                                     { TrackEventProperty.Times.ToString(), $"{TrackEventAction.Edit}: {originalTimelineSegment.StartDateTime}-{originalTimelineSegment.EndDateTime} => {editedStartTime}-{editedEndTime}" }
                                                 });
        }


        /// <summary>
        /// Uses its own SwitchWorkMode event but reuses the Edit action. SwitchTime is workType,
        /// then a space, then the time as DisplayHourMinute renders it.
        /// </summary>
        public void SwitchWorkMode(TimeSpan time, string workType)
        {
            _appCenterReporterService.TrackEvent(TrackEventType.SwitchWorkMode,
                new Dictionary<string, string>()
                {
                    {TrackEventProperty.Action.ToString(), TrackEventAction.Edit.ToString()},
                    {TrackEventProperty.SwitchTime.ToString(), workType + " " + time.DisplayHourMinute()}
                });
        }

        /// <summary>
        /// Sends only the Action property, with no times, under the same event type as create,
        /// delete and edit.
        /// </summary>
        public void CancelEditTimeEntrySegment()
        {
            _appCenterReporterService.TrackEvent(TrackEventType.TimeEntrySegmentEdit,
                                                 new Dictionary<string, string>()
                                                 {
                                                     {TrackEventProperty.Action.ToString(), TrackEventAction.Cancel.ToString()}
                                                 });
        }

        /// <summary>
        /// Download, sign-off and withdraw all share the Timesheets event and differ only in their
        /// Action value.
        /// </summary>
        public void DownloadTimesheet()
        {
            _appCenterReporterService.TrackEvent(TrackEventType.Timesheets,
                                                 new Dictionary<string, string>()
                                                 {
                                                     {TrackEventProperty.Action.ToString(), TrackEventAction.Download.ToString()}
                                                 });
        }

        public void SignOffTimesheet()
        {
            _appCenterReporterService.TrackEvent(TrackEventType.Timesheets,
                                                 new Dictionary<string, string>()
                                                 {
                                                     {TrackEventProperty.Action.ToString(), TrackEventAction.SignOff.ToString()}
                                                 });
        }

        public void WithdrawTimesheet()
        {
            _appCenterReporterService.TrackEvent(TrackEventType.Timesheets,
                                                 new Dictionary<string, string>()
                                                 {
                                                     {TrackEventProperty.Action.ToString(), TrackEventAction.Withdraw.ToString()}
                                                 });
        }

        /// <summary>
        /// Null versions are replaced one by one, so oldVersion null and newVersion "X" gives "NO
        /// Old Version - X".
        /// </summary>
        public void VersionUpdatePrompt(string oldVersion, string newVersion)
        {
            _appCenterReporterService.TrackEvent(TrackEventType.UserPrompts,
                                                 new Dictionary<string, string>()
                                                 {
                                                     {TrackEventProperty.Action.ToString(), TrackEventAction.VersionUpdatePrompt.ToString()},
                                                     {TrackEventProperty.VersionUpdateDetails.ToString(), $"{(oldVersion ?? "NO Old Version")} - {(newVersion ?? "NO New Version")}"}
                                                 });
        }

        /// <summary>
        /// Sync-overdue, pending-timesheet and version prompts all share the UserPrompts event.
        /// </summary>
        public void SyncOverduePrompt()
        {
            _appCenterReporterService.TrackEvent(TrackEventType.UserPrompts,
                                                 new Dictionary<string, string>()
                                                 {
                                                     {TrackEventProperty.Action.ToString(), TrackEventAction.SyncOverduePrompt.ToString()}
                                                 });
        }

        public void PendingTimesheetPrompt()
        {
            _appCenterReporterService.TrackEvent(TrackEventType.UserPrompts,
                                                 new Dictionary<string, string>()
                                                 {
                                                     {TrackEventProperty.Action.ToString(), TrackEventAction.PendingTimesheetPrompt.ToString()}
                                                 });
        }

        /// <summary>
        /// The details read outcome, then vessel, then rank. success true, vessel null and rank "R"
        /// gives "Success - NO Vessel - R".
        /// </summary>
        public void JoinVessel(bool success, string vessel, string rank)
        {
            _appCenterReporterService.TrackEvent(TrackEventType.JoinDepartVessel,
                                                 new Dictionary<string, string>()
                                                 {
                                                     {TrackEventProperty.Action.ToString(), TrackEventAction.JoinVessel.ToString()},
                                                     {TrackEventProperty.JoinVesselDetails.ToString(), $"{(success ? "Success" : "Failure")} - {(vessel ?? "NO Vessel")} - {(rank ?? "NO Rank")}"}
                                                 });
        }

        /// <summary>
        /// Same outcome text as JoinVessel, followed by the reason or "NO Reason" when it is null.
        /// </summary>
        public void DepartVessel(bool success, string reason)
        {
            _appCenterReporterService.TrackEvent(TrackEventType.JoinDepartVessel,
                                                 new Dictionary<string, string>()
                                                 {
                                                     {TrackEventProperty.Action.ToString(), TrackEventAction.DepartVessel.ToString()},
                                                     {TrackEventProperty.DepartVesselDetails.ToString(), $"{(success ? "Success" : "Failure")} - {(reason ?? "NO Reason")}"}
                                                 });
        }

        /// <summary>
        /// isRefreshToken is checked first: true gives "Refresh Token" whatever isOnlineLogin is.
        /// Otherwise isOnlineLogin true gives "Online Login", and both false gives "Failure".
        /// </summary>
        public void Login(bool isRefreshToken, bool isOnlineLogin)
        {
            _appCenterReporterService.TrackEvent(TrackEventType.LoginLogout,
                                                 new Dictionary<string, string>()
                                                 {
                                                     {TrackEventProperty.Action.ToString(),TrackEventAction.Login.ToString() },
                                                     {TrackEventProperty.LoginDetails.ToString(), isRefreshToken? "Refresh Token": isOnlineLogin ? "Online Login": "Failure" }
                                                 });
        }

        public void Logout()
        {
            _appCenterReporterService.TrackEvent(TrackEventType.LoginLogout,
                                                 new Dictionary<string, string>()
                                                 {
                                                     {TrackEventProperty.Action.ToString(), TrackEventAction.Logout.ToString()},
                                                 });
        }

        /// <summary>
        /// The whole description goes into the Action value rather than into separate properties.
        /// version "V" and pages 5 give "UserManual - Version: V - Total Pages Viewed: 5". version
        /// is not null-substituted.
        /// </summary>
        public void UserManual(string version, int pages)
        {
            var properties = $"{TrackEventAction.UserManual} - Version: {version} - Total Pages Viewed: {pages}";

            _appCenterReporterService.TrackEvent(TrackEventType.UserManuals,
                                                 new Dictionary<string, string>()
                                                 {
                                                     {TrackEventProperty.Action.ToString(), properties},
                                                 });
        }

        /// <summary>
        /// Same format as UserManual under the same UserManuals event, told apart only by the
        /// GetStarted prefix.
        /// </summary>
        public void GetStarted(string version, int pages)
        {
            var properties = $"{TrackEventAction.GetStarted} - Version: {version} - Total Pages Viewed: {pages}";

            _appCenterReporterService.TrackEvent(TrackEventType.UserManuals,
                                                 new Dictionary<string, string>()
                                                 {
                                                     {TrackEventProperty.Action.ToString(), properties},
                                                 });
        }

        /// <summary>
        /// Same format again, with the WhatIsNew prefix, so the three manual events share one event
        /// name.
        /// </summary>
        public void WhatIsNew(string version, int pages)
        {
            var properties = $"{TrackEventAction.WhatIsNew} - Version: {version} - Total Pages Viewed: {pages}";

            _appCenterReporterService.TrackEvent(TrackEventType.UserManuals,
                                                 new Dictionary<string, string>()
                                                 {
                                                     {TrackEventProperty.Action.ToString(), properties},
                                                 });
        }
    }
}
