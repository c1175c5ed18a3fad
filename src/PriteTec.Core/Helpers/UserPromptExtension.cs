/*
 * Compares only calendar dates, so the time of day is ignored. With days 1 the window check equals
 * the today check, and days 3 on a Friday needs a last prompt before Wednesday.
 */
using PriteTec.Core.Models.DataModels;
using System;

namespace PriteTec.Core.Helpers
{
    public static class UserPromptExtension
    {
        public static bool HasNotYetPromptedToday(this UserPrompt userPrompt, DateTime now)
        {
            return userPrompt.PromptedOn.Date < now.Date;
        }

        public static bool HasNotPromptedInSpecifiedDays(this UserPrompt userPrompt, uint days, DateTime now)
        {
            return userPrompt.PromptedOn.Date < now.AddDays(-(days - 1)).Date;
        }
    }
}
