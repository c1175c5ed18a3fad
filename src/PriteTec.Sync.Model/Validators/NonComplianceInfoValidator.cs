/*
 * Validates NonComplianceInfo, which needs a date-only TestDate and a set Modified value. Each
 * entry of NonConformities is checked by the injected NonConformity validator.
 */
using System;
using FluentValidation;
using PriteTec.Sync.Model.Common;
using PriteTec.Sync.Model.Payloads;

namespace PriteTec.Sync.Model.Validators
{
	public class NonComplianceInfoValidator : AbstractValidator<NonComplianceInfo>
	{
		public NonComplianceInfoValidator(IValidator<NonConformity> nonConformityValidator)
		{
			this.RuleFor(nc => nc.TestDate).NotEmpty().WithMessage("{PropertyName} cannot be empty.").Must(BeAValidDate);
			this.RuleForEach(nc => nc.NonConformities).SetValidator(nonConformityValidator);
			this.RuleFor(entry => entry.Modified).NotEmpty().WithMessage("{PropertyName} must be set.");
		}

		/// <summary>
		/// Passes only a non-default value at exactly midnight. SpecifyKind changes just the kind
		/// tag, not the ticks, so a time of 00:00:00 passes and 08:30 fails.
		/// </summary>
		private static bool BeAValidDate(DateTime dateTime)
		{
			return (dateTime != default(DateTime)) && DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).TimeOfDay == default(TimeSpan);
		}
	}
}
