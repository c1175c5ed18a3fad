/*
 * Rules for WorkMode: the shared payload rules run on the whole object, and WorkHistoryId must be
 * above zero. A set State must be a defined enum value, while a null State passes IsInEnum.
 */
using PriteTec.Sync.Model.Interfaces;
using PriteTec.Sync.Model.Payloads;
using FluentValidation;

namespace PriteTec.Sync.Model.Validators
{
    public class WorkModeValidator : AbstractValidator<WorkMode>
    {
        public WorkModeValidator(IValidator<IPayload> payloadValidator)
        {
            RuleFor(entry => entry).SetValidator(payloadValidator);

            RuleFor(entry => entry.WorkHistoryId)
                .GreaterThan(0);

            RuleFor(entry => entry.State)
                .IsInEnum();
        }
    }
}
