/*
 * Adds nothing to IUserPromptNotifier; its own type keys one App registration.
 */
namespace PriteTec.Core.Services.UserPrompts.Notifiers;

public interface IPendingTimesheetSignoffNotifier : IUserPromptNotifier
{
}
