/*
 * Checks a request to delete hour records by running the shared payload rules and requiring every
 * date in both date lists to be a set, midnight value.
 */
using FluentValidation;
using PriteTec.Sync.Model.Interfaces;
using PriteTec.Sync.Model.Payloads;
using System;

namespace PriteTec.Sync.Model.Validators
{
    public class HourRecordDeleteValidator : AbstractValidator<HourRecordDelete>
    {
        public HourRecordDeleteValidator(IValidator<IPayload> payloadValidator)
        {
            RuleFor(entry => entry).SetValidator(payloadValidator);
            // Each element fails if it is the default value or has any time part. An empty list
            // passes because there is nothing to check.
            RuleForEach(entry => entry.AlteredSessionDates)
                .Must(BeAValidDate);
            RuleForEach(entry => entry.NonConformityDates)
                .Must(BeAValidDate);
        }

        private static bool BeAValidDate(DateTime dateTime)
        {
            return dateTime != default && DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).TimeOfDay == default;
        }
    }
}
