/*
 * Validates the time window of one WorkTiming. Start and end must lie from 00:00 up to but not
 * including 24:00, on whole quarter hours. The end must follow the start unless it is zero. The
 * rules match the time rules in WorkStateValidator.
 */
using System;
using FluentValidation;
using PriteTec.Sync.Model.Payloads;

namespace PriteTec.Sync.Model.Validators
{
    public class WorkTimingValidator : AbstractValidator<WorkTiming>
    {
        /// <summary>
        /// Looks only below the hour. For example, 07:15 passes, and 07:20 fails because 20 % 15 is
        /// 5; any nonzero seconds or milliseconds also fail.
        /// </summary>
        private static bool BeAValidTime(TimeSpan value)
            => value.Minutes % 15 == 0 && value.Seconds == 0 && value.Milliseconds == 0;

        public WorkTimingValidator()
        {
            RuleFor(timing => timing.StartTime)
                .GreaterThanOrEqualTo(TimeSpan.Zero)
                .WithMessage("{PropertyName} should be greater than " + TimeSpan.Zero + ".")
                .LessThan(TimeSpan.FromDays(1))
                .WithMessage("{PropertyName} should be less than 24:00:00.")
                .Must(BeAValidTime)
                .WithMessage("{PropertyName} must be a multiple of 15 minutes.");

            // A zero end skips only the GreaterThan check, since the When follows it alone. So
            // 23:00 to 00:00 is accepted, while 10:00 to 09:00 is rejected.
            RuleFor(timing => timing.EndTime)
                .GreaterThan(x => x.StartTime)
                .When(x => x.EndTime != TimeSpan.Zero)
                .WithMessage("{PropertyName} must be greater than StartTime.")
                .GreaterThanOrEqualTo(TimeSpan.Zero)
                .WithMessage("{PropertyName} should be greater than " + TimeSpan.Zero + ".")
                .LessThan(TimeSpan.FromDays(1))
                .WithMessage("{PropertyName} should be less than 24:00:00.")
                .Must(BeAValidTime)
                .WithMessage("{PropertyName} must be a multiple of 15 minutes.");
        }
    }
}
