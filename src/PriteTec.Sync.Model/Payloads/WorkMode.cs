/*
 * Payload assigning a work mode State to one work history entry; State is nullable and may be left
 * unset.
 */
using PriteTec.Common;
using PriteTec.Sync.Model.Validators;

namespace PriteTec.Sync.Model.Payloads
{
    public class WorkMode: BasePayload
    {
        public int WorkHistoryId { get; set; }
        public WorkModeState? State { get; set; }

        public WorkMode() : base(new WorkModeValidator(new PayloadValidator()))
        {

        }
    }
}
