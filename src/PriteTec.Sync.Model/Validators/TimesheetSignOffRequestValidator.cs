/*
 * Validates a sign-off request. It checks the payload rules, a required signature of up to 20
 * characters and the injected DateRange rules. Notes are optional up to 200 characters, and
 * SignedOn must not be far in the future.
 */
using FluentValidation;
using PriteTec.Sync.Model.Interfaces;
using PriteTec.Sync.Model.Payloads;
using System;
using PriteTec.Sync.Model.Common;

namespace PriteTec.Sync.Model.Validators
{
	public class TimesheetSignOffRequestValidator : AbstractValidator<TimesheetSignOffRequest>
	{
		public TimesheetSignOffRequestValidator(IValidator<IPayload> payloadValidator,
			IValidator<DateRange> dateRangeValidator)
		{
			this.RuleFor(entry => entry).SetValidator(payloadValidator);

			this.RuleFor(entry => entry.Signature).NotEmpty().MaximumLength(20);
			this.RuleFor(entry => entry.DateRange).SetValidator(dateRangeValidator);
			this.RuleFor(entry => entry.Notes).MaximumLength(200);
			this.RuleFor(entry => entry.SignedOn).NotEmpty().Must(BeLessThanNowWithOneHourTolerance);
		}

		/// <summary>
		/// UtcNow is read on each validation. A value 59 minutes ahead passes and one 61 minutes
		/// ahead fails. The comparison uses ticks only, so a local-kind value is treated as UTC.
		/// </summary>
		private static bool BeLessThanNowWithOneHourTolerance(DateTime value)
		{
			return value <= DateTime.UtcNow.AddHours(1);
		}
	}
}
