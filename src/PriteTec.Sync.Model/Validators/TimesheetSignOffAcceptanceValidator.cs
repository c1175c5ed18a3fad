/*
 * Validates a TimesheetSignOffAcceptance only through two injected validators: the shared IPayload
 * rules on the object and the DateRange rules on its DateRange property.
 */
using FluentValidation;
using PriteTec.Sync.Model.Interfaces;
using PriteTec.Sync.Model.Payloads;
using PriteTec.Sync.Model.Common;

namespace PriteTec.Sync.Model.Validators
{
	public class TimesheetSignOffAcceptanceValidator : AbstractValidator<TimesheetSignOffAcceptance>
	{
		public TimesheetSignOffAcceptanceValidator(IValidator<IPayload> payloadValidator,
			IValidator<DateRange> dateRangeValidator)
		{
			this.RuleFor(entry => entry).SetValidator(payloadValidator);

			this.RuleFor(entry => entry.DateRange).SetValidator(dateRangeValidator);
		}
	}
}
