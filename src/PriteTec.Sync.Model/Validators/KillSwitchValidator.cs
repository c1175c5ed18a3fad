/*
 * Validates a KillSwitch by applying the shared IPayload rules to the whole object, then requiring
 * an affected device id.
 */
using FluentValidation;
using PriteTec.Sync.Model.Payloads;
using PriteTec.Sync.Model.Interfaces;
using PriteTec.Sync.Model.Common;

namespace PriteTec.Sync.Model.Validators
{
	public class KillSwitchValidator : AbstractValidator<KillSwitch>
	{
		public KillSwitchValidator(IValidator<IPayload> payloadValidator)
		{
			this.RuleFor(entry => entry).SetValidator(payloadValidator);

			// Null, empty or space-only ids fail the Must check, and longer than 50 characters
			// fails too.
			this.RuleFor(entry => entry.AffectedDeviceId).Must(entry => !string.IsNullOrWhiteSpace(entry)).WithMessage("{PropertyName} must be set.").MaximumLength(50);
		}
	}
}
