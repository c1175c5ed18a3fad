/*
 * Stores user prompts per type: fetch, record that one has notified, and delete one or all.
 */
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Models.DataModels;

namespace PriteTec.Core.Services.UserPrompts;

public interface IUserPromptService
{
    UserPrompt GetUserPrompt(UserPromptType type);
    UserPrompt SaveUserPromptHasNotified(UserPrompt userPrompt);
    void DeleteUserPrompt(UserPromptType type);
    void DeleteAllUserPrompts();
}
