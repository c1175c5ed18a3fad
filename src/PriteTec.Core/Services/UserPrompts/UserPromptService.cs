/*
 * Persists user prompts in the user-prompt repository, one row per prompt type keyed by the type's
 * name, converting between UserPrompt and its data object.
 */
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Core.Helpers.Repository;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Repositories;
using PriteTec.Core.Repositories.DataObjects;

namespace PriteTec.Core.Services.UserPrompts
{
    public class UserPromptService : IUserPromptService
    {
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly IRepository<UserPromptDataObject> _userPromptRepository;

        public UserPromptService(IDateTimeProviderService dateTimeProviderService, IRepository<UserPromptDataObject> userPromptRepository)
        {
            _dateTimeProviderService = dateTimeProviderService;
            _userPromptRepository = userPromptRepository;
        }

        public UserPrompt GetUserPrompt(UserPromptType type)
        {
            var dataObject = _userPromptRepository.Get(type.ToString());
            if(dataObject == null)
            {
                // A missing row gives null, not a new prompt; creating a default is left to the
                // caller.
                return null;
            }

            return dataObject.ToUserPrompt();
        }

        public UserPrompt SaveUserPromptHasNotified(UserPrompt userPrompt)
        {      
            // Only the UTC date is kept, so day-based checks compare whole days. The passed object
            // itself is changed and returned.
            userPrompt.PromptedOn = _dateTimeProviderService.UtcNow.Date;

            // InsertOrUpdate replaces any row with the same type key.
            _userPromptRepository.InsertOrUpdate(userPrompt.ToDataObject());
            return userPrompt;
        }

        public void DeleteUserPrompt(UserPromptType type)
        {
            _userPromptRepository.Remove(type.ToString());
        }

        public void DeleteAllUserPrompts()
        {
            _userPromptRepository.RemoveAll();
        }
    }
}
