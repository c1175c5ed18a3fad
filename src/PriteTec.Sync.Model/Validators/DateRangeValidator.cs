/*
 * Checks a date range: both ends must be set, midnight dates, and the end must come after the
 * start.
 */
using FluentValidation;
using PriteTec.Sync.Model.Common;
using System;

namespace PriteTec.Sync.Model.Validators
{
    public class DateRangeValidator : AbstractValidator<DateRange>
    {
        public DateRangeValidator()
        {
            RuleFor(entry => entry.FromDate)
                .NotEmpty()
                .Must(BeAValidDate);
            RuleFor(entry => entry.ToDate)
                .NotEmpty()
                .Must(BeAValidDate);
            // The comparison is strict, so with both dates at midnight ToDate must be at least one
            // day after FromDate, and equal dates fail.
            RuleFor(entry => entry.ToDate)
                .GreaterThan(entry => entry.FromDate);
        }

        private static bool BeAValidDate(DateTime dateTime)
        {
            return dateTime != default && DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).TimeOfDay == default;
        }
    }
}
