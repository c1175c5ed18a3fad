/*
 * Records user actions for analytics: page loads, time entry edits, work mode switches, timesheet
 * actions, prompts, vessel moves, login and manuals. Each method takes only the details of one
 * event and returns nothing, so callers do not wait on a result.
 */
using System;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;

namespace PriteTec.Core.Services;

public interface IAnalyticsService
{
    void PageLoad(string pageName);
    void TimeEntryHourReelEdit(string userFullName);
    void CreateTimeEntrySegment(TimeSpan startTime, TimeSpan endTime);
    /// <summary>
    /// Takes the original segment alongside the edited start and end times, so both the before and
    /// after values are available.
    /// </summary>
    void EditTimeEntrySegment(TimelineSegment originalTimelineSegment, TimeSpan editedStartTime, TimeSpan editedEndTime);
    void CancelEditTimeEntrySegment();
    void DeleteTimeEntrySegment(TimelineSegment segmentToDelete);
    void SwitchWorkMode(TimeSpan time, string workType);
    void DownloadTimesheet();
    void SignOffTimesheet();
    void WithdrawTimesheet();

    void VersionUpdatePrompt(string oldVersion, string newVersion);
    void SyncOverduePrompt();
    void PendingTimesheetPrompt();
    /// <summary>
    /// JoinVessel and DepartVessel take a success flag, so failed attempts can be reported as well.
    /// </summary>
    void JoinVessel(bool success, string vessel, string rank);
    void DepartVessel(bool success, string reason);
    void Login(bool isRefreshToken, bool isOnlineLogin);
    void Logout();
    void UserManual(string version, int pages);
    void GetStarted(string version, int pages);
    void WhatIsNew(string version, int pages);
}
