/*
 * Payload carrying altered sessions and non-compliance results. The constructor wires up its
 * validator tree from three parts. The first is the common PayloadValidator. The second is an
 * AlteredSessionValidator that uses the WorkTiming and WorkState validators. The third is a
 * NonComplianceInfoValidator that uses a NonConformityValidator.
 */
using System.Collections.Generic;
using PriteTec.Sync.Model.Validators;

namespace PriteTec.Sync.Model.Payloads
{
    public class HourRecordUpdate : BasePayload
    {
        /// <summary>
        /// Unlike NonConformities, this has no initializer, so it stays null unless set.
        /// </summary>
        public ICollection<AlteredSession> AlteredSessions { get; set; }
        public ICollection<NonComplianceInfo> NonConformities { get; set; } = new List<NonComplianceInfo>();

        public HourRecordUpdate() : base(new HourRecordUpdateValidator(new PayloadValidator(),
                                                                       new AlteredSessionValidator(
                                                                           new WorkTimingValidator(),
                                                                           new WorkStateValidator()), 
                                                                       new NonComplianceInfoValidator(
                                                                           new NonConformityValidator())))
        {
        }
    }
}
