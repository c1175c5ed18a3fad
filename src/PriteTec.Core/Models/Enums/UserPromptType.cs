/*
 * Names the kinds of prompt the app can raise for the user.
 */
namespace PriteTec.Core.Models.Enums;

public enum UserPromptType
{
    SyncOverdue,
    PendingTimesheetSignoff,
    VersionUpdate
}
