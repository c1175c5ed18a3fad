/*
 * Payload carrying an app version; the constructor hands BasePayload an AppInfoValidator wrapping
 * a PayloadValidator.
 */
using PriteTec.Sync.Model.Validators;

namespace PriteTec.Sync.Model.Payloads
{
    public class AppInfo : BasePayload
    {
        public string AppVersion { get; set; }

        public AppInfo() : base(new AppInfoValidator(new PayloadValidator()))
        {
                
        }
    }
}
