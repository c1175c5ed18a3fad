/*
 * Shows a prompt and returns a yes-or-no outcome asynchronously.
 */
using System.Threading.Tasks;

namespace PriteTec.Core.Services.UserPrompts.Notifiers;

public interface IUserPromptNotifier
{
    Task<bool> Notify();
}
