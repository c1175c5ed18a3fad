/*
 * Checks a crew schedule by running the shared payload rules, requiring positive ids and
 * midnight-only dates, and checking the weekday entries with the IsUnique extension. Each entry
 * then goes to the injected week schedule validator.
 */
using FluentValidation;
using PriteTec.Common.Extensions;
using PriteTec.Sync.Model.Interfaces;
using PriteTec.Sync.Model.Payloads;
using System;

namespace PriteTec.Sync.Model.Validators
{
    public class CrewScheduleValidator : AbstractValidator<CrewSchedule>
    {
        public CrewScheduleValidator(IValidator<IPayload> payloadValidator, IValidator<WeekSchedule> weekScheduleValidator)
        {
            RuleFor(entry => entry).SetValidator(payloadValidator);
            // Zero and negative values both fail, here and for WorkHistoryId.
            RuleFor(entry => entry.Id).GreaterThan(0);
            RuleFor(entry => entry.WorkHistoryId).GreaterThan(0);
            RuleFor(entry => entry.ActiveFrom).NotEmpty().Must(BeAValidDate);
            // A null ActiveTo passes; a set one must be a non-default midnight value, the same
            // rule ActiveFrom gets.
            RuleFor(entry => entry.ActiveTo).Must(BeANullableValidDate);
            // The key property goes in as a string through nameof, so the rule follows a rename of
            // Weekday.
            RuleFor(entry => entry.Schedule)
                .IsUnique(nameof(WeekSchedule.Weekday));
            RuleForEach(entry => entry.Schedule)
                .SetValidator(weekScheduleValidator);
        }

        private static bool BeAValidDate(DateTime dateTime)
        {
            return dateTime != default && DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).TimeOfDay == default;
        }

        private static bool BeANullableValidDate(DateTime? dateTime)
        {
            return !dateTime.HasValue || (dateTime.Value != default && DateTime.SpecifyKind(dateTime.Value, DateTimeKind.Utc).TimeOfDay == default);
        }
    }
}
