/*
 * Create is the default; inserting a member renumbers those after it.
 */
namespace PriteTec.Core.Models.Enums
{
    public enum TrackEventAction
    {
        Create,
        Edit,
        Delete,
        Cancel,
        Download,
        SignOff,
        Withdraw,
        JoinVessel,
        DepartVessel,
        Login,
        Logout,
        VersionUpdatePrompt,
        SyncOverduePrompt,
        PendingTimesheetPrompt,
        UserManual,
        GetStarted,
        WhatIsNew
    }
}
