/*
 * A prompt kind with its last-prompt time, which starts at DateTime.MinValue, earlier than any
 * real time, until a caller sets it.
 */
using PriteTec.Core.Models.Enums;
using System;

namespace PriteTec.Core.Models.DataModels
{
    public class UserPrompt
    {
        public UserPromptType Type { get; set; }

        public DateTime PromptedOn { get; set; }

        public UserPrompt(UserPromptType type)
        {
            Type = type;
            PromptedOn = DateTime.MinValue;
        }
    }
}
