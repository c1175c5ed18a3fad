/*
 * Lists the categories under which usage events are tracked for reporting.
 */
namespace PriteTec.Core.Models.Enums
{
    public enum TrackEventType
    {
        PageLoad,
        TimeEntryHourReelEdit,
        TimeEntrySegmentEdit,
        SwitchWorkMode,
        Timesheets,
        UserPrompts,
        JoinDepartVessel,
        LoginLogout,
        UserManuals
    }
}
