/*
 * Validates a sign-off revocation. It checks the payload rules, the injected DateRange rules and a
 * Reason of at most 200 characters. RevokedOn must be set and no more than an hour past the
 * current UTC time.
 */
using FluentValidation;
using PriteTec.Sync.Model.Interfaces;
using PriteTec.Sync.Model.Payloads;
using System;
using PriteTec.Sync.Model.Common;

namespace PriteTec.Sync.Model.Validators
{
	public class TimesheetSignOffRevocationValidator : AbstractValidator<TimesheetSignOffRevocation>
	{
		public TimesheetSignOffRevocationValidator(IValidator<IPayload> payloadValidator,
			IValidator<DateRange> dateRangeValidator)
		{
			this.RuleFor(entry => entry).SetValidator(payloadValidator);

			this.RuleFor(entry => entry.DateRange).SetValidator(dateRangeValidator);
			this.RuleFor(entry => entry.Reason).MaximumLength(200);
			this.RuleFor(entry => entry.RevokedOn).NotEmpty().Must(BeLessThanNowWithOneHourTolerance);
		}

		/// <summary>
		/// DateTime comparison ignores Kind, so a local-kind RevokedOn is compared as if it were
		/// UTC.
		/// </summary>
		private static bool BeLessThanNowWithOneHourTolerance(DateTime value)
		{
			return value <= DateTime.UtcNow.AddHours(1);
		}
	}
}
