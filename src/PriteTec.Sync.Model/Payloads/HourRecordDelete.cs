/*
 * Payload carrying two date lists, one for non-conformity records and one for altered sessions;
 * neither list is initialized, so both start null.
 */
using System;
using System.Collections.Generic;
using PriteTec.Sync.Model.Validators;

namespace PriteTec.Sync.Model.Payloads
{
    public class HourRecordDelete : BasePayload
    {
        public ICollection<DateTime> NonConformityDates { get; set; }

        public ICollection<DateTime> AlteredSessionDates { get; set; }

        public HourRecordDelete() : base(new HourRecordDeleteValidator(new PayloadValidator()))
        {

        }
    }
}
