/*
 * Holds the signed-in seafarer's data: account details, dated regimes, crew schedules and
 * timesheets.
 */
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Core.Models.DataModels;
using System;
using System.Collections.Generic;

namespace PriteTec.Core.Services;

public interface ISeafarerService
{
    int CrewId { get; }
    string Email { get; }
    bool AccountExists { get; }
    Seafarer GetSeafarer();
    void SetSeafarer(Seafarer seafarer);
    void DeleteSeafarer();
    /// <summary>
    /// Regimes and schedules are set as whole lists but fetched for a single date.
    /// </summary>
    DatedRegime GetRegime(DateTime date);
    void SetRegimes(List<DatedRegime> regimes);
    CrewSchedule GetSchedule(DateTime date);
    /// <summary>
    /// Returns the segments scheduled for a date as timeline segments.
    /// </summary>
    List<TimelineSegment> GetScheduledSegments(DateTime date);
    void SetSchedules(List<CrewSchedule> schedules);
    List<Timesheet> GetAllTimesheets();
    void SetTimesheets(List<Timesheet> timesheets);
    /// <summary>
    /// Changes one timesheet, where SetTimesheets replaces the whole list.
    /// </summary>
    void UpdateTimesheet(Timesheet timesheet);
}
