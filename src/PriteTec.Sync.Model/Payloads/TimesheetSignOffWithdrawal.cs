/*
 * Payload withdrawing a timesheet sign-off for a date range only; its validator combines a
 * PayloadValidator with a DateRangeValidator for that range.
 */
using PriteTec.Sync.Model.Common;
using PriteTec.Sync.Model.Validators;

namespace PriteTec.Sync.Model.Payloads
{
    public class TimesheetSignOffWithdrawal : BasePayload
    {
        public DateRange DateRange { get; set; }

        public TimesheetSignOffWithdrawal() : base(new TimesheetSignOffWithdrawalValidator(new PayloadValidator(),
                                                                                           new DateRangeValidator()))
        {
        }
    }
}
