/*
 * FluentValidation rules for WorkHistoryUpdated. The injected payload validator runs on the whole
 * object, then each field gets its own rule. Dates must be date-only, ids must be positive, and
 * place and rank must be non-empty and at most 100 characters long.
 */
using System;
using PriteTec.Sync.Model.Interfaces;
using PriteTec.Sync.Model.Payloads;
using FluentValidation;

namespace PriteTec.Sync.Model.Validators
{
    public class WorkHistoryUpdatedValidator : AbstractValidator<WorkHistoryUpdated>
    {
        /// <summary>
        /// Passes only a non-default value at exactly midnight: a time of 00:00 passes, while 08:30
        /// fails. SpecifyKind relabels the kind without shifting the clock, so TimeOfDay is read as
        /// given.
        /// </summary>
        private static bool BeAValidDate(DateTime dateTime)
        {
            return dateTime != default && DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).TimeOfDay == default;
        }

        /// <summary>
        /// A null value passes, so ActiveTo may stay open; a set value must meet the same rule as
        /// ActiveFrom.
        /// </summary>
        private static bool BeANullableValidDate(DateTime? dateTime)
        {
            return !dateTime.HasValue || BeAValidDate(dateTime.Value);
        }

        public WorkHistoryUpdatedValidator(IValidator<IPayload> payloadValidator)
        {
            RuleFor(entry => entry).SetValidator(payloadValidator);

            RuleFor(entry => entry.Id)
                .GreaterThan(0);

            RuleFor(entry => entry.ActiveFrom)
                .NotEmpty()
                .Must(BeAValidDate);

            RuleFor(entry => entry.ActiveTo)
                .Must(BeANullableValidDate);

            RuleFor(entry => entry.State)
                .IsInEnum();

            RuleFor(entry => entry.PlaceOfWorkId)
                .GreaterThan(0)
                .WithMessage("{PropertyName} must be greater than 0.");

            RuleFor(entry => entry.PlaceOfWork)
                .NotEmpty()
                .MaximumLength(100);

            RuleFor(entry => entry.RankId)
                .GreaterThan(0);

            RuleFor(entry => entry.Rank)
                .NotEmpty()
                .MaximumLength(100);

            RuleFor(entry => entry.Modified)
                .NotEmpty();
        }
    }
}
