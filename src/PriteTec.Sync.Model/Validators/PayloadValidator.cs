/*
 * Shared IPayload rule that other validators here apply: DeviceId is set and at most 200
 * characters.
 */
using FluentValidation;
using PriteTec.Sync.Model.Interfaces;

namespace PriteTec.Sync.Model.Validators
{
	public class PayloadValidator : AbstractValidator<IPayload>
	{
		public PayloadValidator()
		{
			this.RuleFor(entry => entry.DeviceId).NotEmpty().MaximumLength(200);
		}
	}
}
