/*
 * Checks a daily comment: shared payload rules, a set midnight date for Dated, a length cap on
 * Text, and a set Modified value.
 */
using FluentValidation;
using PriteTec.Sync.Model.Interfaces;
using PriteTec.Sync.Model.Payloads;
using System;

namespace PriteTec.Sync.Model.Validators
{
    public class DailyCommentValidator : AbstractValidator<DailyComment>
    {
        public DailyCommentValidator(IValidator<IPayload> payloadValidator)
        {
            RuleFor(entry => entry).SetValidator(payloadValidator);
            RuleFor(entry => entry.Dated)
                .NotEmpty()
                .Must(BeAValidDate);
            // Text has no emptiness rule, so an empty string passes, while 201 characters fails.
            RuleFor(entry => entry.Text)
                .MaximumLength(200);
            RuleFor(entry => entry.Modified)
                .NotEmpty();
        }

        private static bool BeAValidDate(DateTime dateTime)
        {
            return dateTime != default && DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).TimeOfDay == default;
        }
    }
}
