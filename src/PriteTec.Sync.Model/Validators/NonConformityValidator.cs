/*
 * Validates one NonConformity. The type must be a defined value and the description is limited to
 * 100 characters. OccurredOn must be a date-only value, and start and end times must be set.
 */
using System;
using FluentValidation;
using PriteTec.Sync.Model.Common;

namespace PriteTec.Sync.Model.Validators
{
	public class NonConformityValidator : AbstractValidator<NonConformity>
	{
		public NonConformityValidator()
		{
			// IsInEnum rejects integers cast to the enum that match no declared member.
			this.RuleFor(nc => nc.NonConformityType).IsInEnum().WithMessage("Specified Non-Conformity Type is invalid.");
			this.RuleFor(nc => nc.Description).NotEmpty().WithMessage("{PropertyName} cannot be empty.").MaximumLength(100).WithMessage("{PropertyName} cannot be longer than 100 characters.");
			this.RuleFor(nc => nc.OccurredOn).NotEmpty().WithMessage("{PropertyName} cannot be empty.").Must(BeAValidDate);
			// Start and end are each checked only for being set, independently of each other.
			this.RuleFor(nc => nc.StartDateTime).NotEmpty().WithMessage("{PropertyName} cannot be empty.");
			this.RuleFor(nc => nc.EndDateTime).NotEmpty().WithMessage("{PropertyName} cannot be empty.");
		}
		
		/// <summary>
		/// Same midnight-only test as in NonComplianceInfoValidator: the value must be non-default
		/// with a zero time of day.
		/// </summary>
		private static bool BeAValidDate(DateTime dateTime)
		{
			return (dateTime != default(DateTime)) && DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).TimeOfDay == default(TimeSpan);
		}
	}
}
