/*
 * Small payload carrying only a network provider besides the inherited DeviceId.
 */
using PriteTec.Sync.Model.Validators;

namespace PriteTec.Sync.Model.Payloads
{
    public class Ping : BasePayload
    {
        public string NetworkProvider { get; set; }

        public Ping() : base(new PingValidator(new PayloadValidator()))
        {

        }
    }
}
