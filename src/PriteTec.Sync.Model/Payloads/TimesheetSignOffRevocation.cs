/*
 * Payload revoking a timesheet sign-off over a date range, with a reason and a revocation time. It
 * is checked by a validator built from a PayloadValidator and a DateRangeValidator.
 */
using System;
using PriteTec.Sync.Model.Common;
using PriteTec.Sync.Model.Validators;

namespace PriteTec.Sync.Model.Payloads
{
    public class TimesheetSignOffRevocation : BasePayload
    {
        public DateRange DateRange { get; set; }
        public string Reason { get; set; }
        public DateTime RevokedOn { get; set; }

        public TimesheetSignOffRevocation() : base(new TimesheetSignOffRevocationValidator(new PayloadValidator(),
                                                                                           new DateRangeValidator()))
        {
        }
    }
}
