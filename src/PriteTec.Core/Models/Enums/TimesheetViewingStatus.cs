/*
 * None comes first and is therefore the default value.
 */
namespace PriteTec.Core.Models.Enums
{
    public enum TimesheetViewingStatus
    {
        None,
        Requested,
        Viewed
    }
}
