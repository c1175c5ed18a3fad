/*
 * Checks an hour record update by running the shared payload rules and checking the
 * AlteredSessions and NonConformities lists with the IsUnique extension, keyed by OccurredOn and
 * by TestDate. It then sends each element to its injected validator.
 */
using FluentValidation;
using PriteTec.Common.Extensions;
using PriteTec.Sync.Model.Interfaces;
using PriteTec.Sync.Model.Payloads;

namespace PriteTec.Sync.Model.Validators
{
    public class HourRecordUpdateValidator : AbstractValidator<HourRecordUpdate>
    {
        public HourRecordUpdateValidator(IValidator<IPayload> payloadValidator, IValidator<AlteredSession> alteredSessionValidator, IValidator<NonComplianceInfo> nonComplianceInfoValidator)
        {
            RuleFor(entry => entry).SetValidator(payloadValidator);
            // The key goes in by nameof, so renaming OccurredOn or TestDate keeps these rules in
            // step.
            RuleFor(entry => entry.AlteredSessions)
                .IsUnique(nameof(AlteredSession.OccurredOn));
            RuleForEach(entry => entry.AlteredSessions)
                .SetValidator(alteredSessionValidator);
            RuleFor(entry => entry.NonConformities)
                .IsUnique(nameof(NonComplianceInfo.TestDate));
            RuleForEach(entry => entry.NonConformities)
                .SetValidator(nonComplianceInfoValidator);
        }
    }
}
