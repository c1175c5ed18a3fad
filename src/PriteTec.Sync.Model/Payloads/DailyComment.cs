/*
 * Payload for a comment on one date, with a modified stamp; validated by a DailyCommentValidator
 * around a PayloadValidator.
 */
using System;
using PriteTec.Sync.Model.Validators;

namespace PriteTec.Sync.Model.Payloads
{
    public class DailyComment : BasePayload
    {
        public DateTime Dated { get; set; }
        public string Text { get; set; }
        public DateTime Modified { get; set; }

        public DailyComment() : base(new DailyCommentValidator(new PayloadValidator()))
        {
            
        }
    }
}
