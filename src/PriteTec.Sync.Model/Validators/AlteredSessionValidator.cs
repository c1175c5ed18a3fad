/*
 * Checks an altered session: OccurredOn must be a set, midnight date, and the WorkTimings and
 * WorkStates lists must exist. Every element of those lists goes through the validator the caller
 * injects for its type, and Modified must be set.
 */
using FluentValidation;
using PriteTec.Sync.Model.Payloads;
using System;

namespace PriteTec.Sync.Model.Validators
{
    public class AlteredSessionValidator : AbstractValidator<AlteredSession>
    {
        public AlteredSessionValidator(IValidator<WorkTiming> workTimingValidator, IValidator<WorkState> workStateValidator)
        {
            // The custom message replaces only the NotEmpty message; the Must check keeps
            // FluentValidation's default message.
            RuleFor(entry => entry.OccurredOn)
                .NotEmpty()
                .WithMessage("{PropertyName} cannot be empty.")
                .Must(BeAValidDate);
            RuleFor(entry => entry.WorkTimings)
                .NotNull()
                .WithMessage("{PropertyName} cannot be null.");
            RuleForEach(entry => entry.WorkTimings)
                .SetValidator(workTimingValidator);
            RuleFor(entry => entry.WorkStates)
                .NotNull()
                .WithMessage("{PropertyName} cannot be null.");
            RuleForEach(entry => entry.WorkStates)
                .SetValidator(workStateValidator);
            RuleFor(entry => entry.Modified)
                .NotEmpty()
                .WithMessage("{PropertyName} must be set.");
        }

        /// <summary>
        /// SpecifyKind changes only the kind and keeps the ticks, so any time part fails: a
        /// midnight value passes and an 08:30 value fails, whatever the kind.
        /// </summary>
        private static bool BeAValidDate(DateTime dateTime)
        {
            return dateTime != default && DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).TimeOfDay == default;
        }
    }
}
