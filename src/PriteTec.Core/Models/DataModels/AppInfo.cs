/*
 * Carries app, device and server-address details as settable strings plus an optional numeric
 * code; Parse fills one from JSON via Newtonsoft, matching property names, and leaves fields
 * absent from the JSON null.
 */
using Newtonsoft.Json;

using PriteTec.Core.Helpers;

namespace PriteTec.Core.Models.DataModels
{
    public class AppInfo
    {
        public string PriteTecAuthUrl { get; set; }
        public string PriteTecApiUrl { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public int? AppCode { get; set; }
        public string DeviceId { get; set; }
        public string DeviceModelName { get; set; }
        public string DeviceModelNo { get; set; }
        public string NetworkProvider { get; set; }
        public string DeviceOSVersion { get; set; }

        public static AppInfo Parse(string value) => JsonConvert.DeserializeObject<AppInfo>(value);
    }
}
