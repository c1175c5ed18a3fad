/*
 * Pairs a UserPrompt with an expiry time. Both are settable, and nothing here checks the expiry.
 */
using System;

namespace PriteTec.Core.Models.DataModels
{
    public class UserPromptCache
    {
        public UserPrompt UserPrompt { get; set; }

        public DateTime ExpiresOn { get; set; }

        public UserPromptCache(UserPrompt userPrompt, DateTime expiresOn)
        {
            UserPrompt = userPrompt;
            ExpiresOn = expiresOn;
        }
    }
}
