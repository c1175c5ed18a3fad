/*
 * Timesheet approval periods; Monthly is 1, so the default 0 is unnamed.
 */
namespace PriteTec.Common
{
    public enum TimesheetApprovalPeriod
    {
        Monthly = 1
    }
}
