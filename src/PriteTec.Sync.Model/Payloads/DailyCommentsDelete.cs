/*
 * Payload naming the dates of daily comments to delete; DailyCommentsDates has no initializer, so
 * it is null until set.
 */
using System;
using System.Collections.Generic;
using PriteTec.Sync.Model.Validators;

namespace PriteTec.Sync.Model.Payloads
{
    public class DailyCommentsDelete : BasePayload
    {
        public ICollection<DateTime> DailyCommentsDates { get; set; }

        public DailyCommentsDelete() : base(new DailyCommentsDeleteValidator(new PayloadValidator()))
        {

        }
    }
}
