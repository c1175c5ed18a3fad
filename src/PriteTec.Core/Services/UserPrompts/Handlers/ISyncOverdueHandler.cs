/*
 * Adds nothing to IUserPromptReceiver; its own type keys one App registration.
 */
namespace PriteTec.Core.Services.UserPrompts.Handlers;

public interface ISyncOverdueHandler : IUserPromptReceiver
{
}
