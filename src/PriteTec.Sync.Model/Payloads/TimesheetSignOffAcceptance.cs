/*
 * Payload holding only a date range; its validator pairs the common PayloadValidator with a
 * DateRangeValidator, the same pairing the other timesheet sign-off payloads use.
 */
using PriteTec.Sync.Model.Common;
using PriteTec.Sync.Model.Validators;

namespace PriteTec.Sync.Model.Payloads
{
    public class TimesheetSignOffAcceptance : BasePayload
    {
        public DateRange DateRange { get; set; }

        public TimesheetSignOffAcceptance() : base(new TimesheetSignOffAcceptanceValidator(new PayloadValidator(),
                                                                                           new DateRangeValidator()))
        {
        }
    }
}
