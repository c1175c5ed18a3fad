/*
 * One handler step for a user prompt notification flow.
 */
using PriteTec.Core.Models.DisplayModels;
using System.Threading.Tasks;

namespace PriteTec.Core.Services.UserPrompts.Handlers;

public interface IUserPromptHandler
{
    Task Handle(UserPromptNotificationFlow flow);
}
