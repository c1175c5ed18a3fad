/*
 * Validates a Ping with the injected IPayload rules plus a required NetworkProvider of at most 200
 * characters.
 */
using FluentValidation;
using PriteTec.Sync.Model.Interfaces;
using PriteTec.Sync.Model.Payloads;

namespace PriteTec.Sync.Model.Validators
{
	public class PingValidator : AbstractValidator<Ping>
	{
		public PingValidator(IValidator<IPayload> payloadValidator)
		{
			// Runs the payload rules on the Ping itself, so its DeviceId is checked too.
			this.RuleFor(entry => entry).SetValidator(payloadValidator);

			this.RuleFor(entry => entry.NetworkProvider).NotEmpty().WithMessage("{PropertyName} cannot be empty.").MaximumLength(200).WithMessage("{PropertyName} cannot be longer than 200 characters.");
		}
	}
}
