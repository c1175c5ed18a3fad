/*
 * Validates one weekday's schedule: a defined Weekday and non-null WorkTimings and WorkStates
 * lists, whose items go to the injected item validators.
 */
using FluentValidation;
using PriteTec.Sync.Model.Payloads;

namespace PriteTec.Sync.Model.Validators
{
	public class WeekScheduleValidator : AbstractValidator<WeekSchedule>
	{
		public WeekScheduleValidator(IValidator<WorkTiming> workTimingValidator,
			IValidator<WorkState> workStateValidator)
		{
			this.RuleFor(s => s.Weekday).IsInEnum().WithMessage("Specified {PropertyName} is invalid.");
			// A null list fails here. An empty list passes both this check and the per-item rule,
			// which then has no items to check.
			this.RuleFor(s => s.WorkTimings).NotNull().WithMessage("{PropertyName} cannot be null.");
			this.RuleForEach(s => s.WorkTimings).SetValidator(workTimingValidator);
			this.RuleFor(s => s.WorkStates).NotNull().WithMessage("{PropertyName} cannot be null.");
			this.RuleForEach(s => s.WorkStates).SetValidator(workStateValidator);
		}
	}
}
