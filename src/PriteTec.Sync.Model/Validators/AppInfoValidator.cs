/*
 * Checks app information by running the shared IPayload rules on the whole object, then requires
 * AppVersion to be non-blank and at most 200 characters, so 200 passes and 201 fails.
 */
using FluentValidation;
using PriteTec.Sync.Model.Interfaces;
using PriteTec.Sync.Model.Payloads;

namespace PriteTec.Sync.Model.Validators
{
    public class AppInfoValidator : AbstractValidator<AppInfo>
    {
        public AppInfoValidator(IValidator<IPayload> payloadValidator)
        {
            RuleFor(entry => entry).SetValidator(payloadValidator);
            RuleFor(entry => entry.AppVersion)
                .NotEmpty()
                .WithMessage("{PropertyName} cannot be empty.")
                .MaximumLength(200)
                .WithMessage("{PropertyName} cannot be longer than 200 characters.");
        }
    }
}
