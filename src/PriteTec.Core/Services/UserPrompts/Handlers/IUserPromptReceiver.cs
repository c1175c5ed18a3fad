/*
 * Handles a prompt flow and answers, asynchronously, whether a given prompt may notify.
 */
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using System.Threading.Tasks;

namespace PriteTec.Core.Services.UserPrompts.Handlers;

public interface IUserPromptReceiver
    {
    Task Handle(UserPromptNotificationFlow flow);
    Task<bool> CanNotify(UserPrompt userPrompt);
}
