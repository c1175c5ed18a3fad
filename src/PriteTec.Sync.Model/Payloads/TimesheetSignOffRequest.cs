/*
 * Payload for a timesheet sign-off request, carrying a signature, notes and signing time over a
 * date range. Its validator combines a PayloadValidator with a DateRangeValidator for that range.
 */
using System;
using PriteTec.Sync.Model.Common;
using PriteTec.Sync.Model.Validators;

namespace PriteTec.Sync.Model.Payloads
{
    public class TimesheetSignOffRequest : BasePayload
    {
        public string Signature { get; set; }
        public DateRange DateRange { get; set; }
        public string Notes { get; set; }
        public DateTime SignedOn { get; set; }

        public TimesheetSignOffRequest() : base(new TimesheetSignOffRequestValidator(new PayloadValidator(),
                                                                                     new DateRangeValidator()))
        {
            
        }
    }
}
