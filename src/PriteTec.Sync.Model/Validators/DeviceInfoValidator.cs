/*
 * Checks device information by running the shared IPayload rules on the whole object. It then
 * applies the same rules to OSVersion, ModelName, ModelNo and NetworkProvider: each must be
 * non-blank and at most 200 characters long. A 201-character value fails with the length message.
 */
using FluentValidation;
using PriteTec.Sync.Model.Interfaces;
using PriteTec.Sync.Model.Payloads;

namespace PriteTec.Sync.Model.Validators
{
    public class DeviceInfoValidator : AbstractValidator<DeviceInfo>
    {
        public DeviceInfoValidator(IValidator<IPayload> payloadValidator)
        {
            RuleFor(entry => entry).SetValidator(payloadValidator);
            // NotEmpty also rejects null and whitespace-only strings. Each WithMessage replaces
            // the message of only the validator just before it, and FluentValidation fills
            // {PropertyName} with the property's display name.
            RuleFor(entry => entry.OSVersion)
                .NotEmpty()
                .WithMessage("{PropertyName} cannot be empty.")
                .MaximumLength(200)
                .WithMessage("{PropertyName} cannot be longer than 200 characters.");
            RuleFor(entry => entry.ModelName)
                .NotEmpty()
                .WithMessage("{PropertyName} cannot be empty.")
                .MaximumLength(200)
                .WithMessage("{PropertyName} cannot be longer than 200 characters.");
            RuleFor(entry => entry.ModelNo)
                .NotEmpty()
                .WithMessage("{PropertyName} cannot be empty.")
                .MaximumLength(200)
                .WithMessage("{PropertyName} cannot be longer than 200 characters.");
            RuleFor(entry => entry.NetworkProvider)
                .NotEmpty()
                .WithMessage("{PropertyName} cannot be empty.")
                .MaximumLength(200)
                .WithMessage("{PropertyName} cannot be longer than 200 characters.");
        }
    }
}
