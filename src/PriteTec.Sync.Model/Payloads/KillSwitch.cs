/*
 * Payload naming an AffectedDeviceId, which is separate from the DeviceId it inherits from
 * BasePayload.
 */
using PriteTec.Sync.Model.Validators;

namespace PriteTec.Sync.Model.Payloads
{
    public class KillSwitch : BasePayload
    {
        public string AffectedDeviceId { get; set; }

        public KillSwitch() : base(new KillSwitchValidator(new PayloadValidator()))
        {
        }
    }
}
