/*
 * Validates user feedback. It applies the payload rules to the whole object and requires a Message
 * of at most 2000 characters. UserFeedbackType must name a declared enum member.
 */
using FluentValidation;
using PriteTec.Sync.Model.Payloads;
using PriteTec.Sync.Model.Interfaces;

namespace PriteTec.Sync.Model.Validators
{
	public class UserFeedbackValidator : AbstractValidator<UserFeedback>
	{
		public UserFeedbackValidator(IValidator<IPayload> payloadValidator)
		{
			this.RuleFor(entry => entry).SetValidator(payloadValidator);

			this.RuleFor(entry => entry.Message).NotEmpty().WithMessage("{PropertyName} cannot be empty.")
				.MaximumLength(2000).WithMessage("{PropertyName} cannot be longer than 2000 characters.");
			// Catches numbers cast to the enum that match no declared member.
			this.RuleFor(entry => entry.UserFeedbackType)
				.IsInEnum().WithMessage("{PropertyName} member does not exist.");
		}
	}
}
