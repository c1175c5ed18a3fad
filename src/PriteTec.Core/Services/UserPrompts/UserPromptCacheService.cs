/*
 * Wraps another user-prompt service with an in-memory cache that holds at most one entry per
 * prompt type. Reads come from the cache until the entry expires one day after the prompt's
 * PromptedOn. After that they go back to the wrapped service. Saves and deletes go through to the
 * wrapped service and update or drop the cached entry, so it does not go stale.
 */
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriteTec.Core.Services.UserPrompts
{
    public class UserPromptCacheService : IUserPromptService
    {
        private readonly IUserPromptService _userPromptService;
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly List<UserPromptCache> _userPromptCacheList;

        public UserPromptCacheService(IUserPromptService userPromptService, IDateTimeProviderService dateTimeProviderService)
        {
            _userPromptService = userPromptService;
            _dateTimeProviderService = dateTimeProviderService;
            _userPromptCacheList = new List<UserPromptCache>();
        }

        public UserPrompt GetUserPrompt(UserPromptType type)
        {
            var currentUserPromptCache = _userPromptCacheList.FirstOrDefault(x => x.UserPrompt?.Type == type);
            UserPrompt userPrompt = null;
            if (currentUserPromptCache == null)
            {
                userPrompt = _userPromptService.GetUserPrompt(type);
            }
            else
            {
                // With PromptedOn at midnight of a UTC date, the entry is served until midnight of
                // the next UTC day. A prompt stamped on day D is reused until D+1 00:00.
                if (currentUserPromptCache.ExpiresOn > _dateTimeProviderService.UtcNow.DateTime)
                {
                    return currentUserPromptCache.UserPrompt;
                }
                else
                {
                    _userPromptCacheList.Remove(currentUserPromptCache);
                    userPrompt = _userPromptService.GetUserPrompt(type);
                }
            }

            if(userPrompt == null)
            {
                // A type never stored gets a fresh UserPrompt, which is cached too, so the wrapped
                // service is not asked again until that entry expires.
                userPrompt = new UserPrompt(type);
            }
            _userPromptCacheList.Add(new UserPromptCache(userPrompt, userPrompt.PromptedOn.AddDays(1)));
            return userPrompt;
        }

        public UserPrompt SaveUserPromptHasNotified(UserPrompt userPrompt)
        {
            var savedUserPrompt = _userPromptService.SaveUserPromptHasNotified(userPrompt);
            var currentUserPromptCache = _userPromptCacheList.FirstOrDefault(x => x.UserPrompt?.Type == savedUserPrompt.Type);
            if (currentUserPromptCache != null)
            {
                _userPromptCacheList.Remove(currentUserPromptCache);
            }
            _userPromptCacheList.Add(new UserPromptCache(savedUserPrompt, savedUserPrompt.PromptedOn.AddDays(1)));
            return savedUserPrompt;
        }

        public void DeleteUserPrompt(UserPromptType type)
        {
            // The cache entry is dropped first, so a later read reloads from the wrapped service.
            _userPromptCacheList.RemoveAll(x => x.UserPrompt?.Type == type);
            _userPromptService.DeleteUserPrompt(type);
        }

        public void DeleteAllUserPrompts()
        {
            _userPromptCacheList.Clear();
            _userPromptService.DeleteAllUserPrompts();
        }
    }
}
