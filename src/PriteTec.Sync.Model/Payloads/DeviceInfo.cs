/*
 * Payload describing the device's OS version, model and network provider, validated by a
 * DeviceInfoValidator built around a PayloadValidator.
 */
using PriteTec.Sync.Model.Validators;

namespace PriteTec.Sync.Model.Payloads
{
    public class DeviceInfo : BasePayload
    {
        public string OSVersion { get; set; }
        public string ModelName { get; set; }
        public string ModelNo { get; set; }
        public string NetworkProvider { get; set; }

        public DeviceInfo() : base(new DeviceInfoValidator(new PayloadValidator()))
        {
        }
    }
}
