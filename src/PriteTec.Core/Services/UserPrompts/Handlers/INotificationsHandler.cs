/*
 * Declares an interface that adds no members to IUserPromptReceiver.
 */
namespace PriteTec.Core.Services.UserPrompts.Handlers;

public interface INotificationsHandler : IUserPromptReceiver
{
}
