/*
 * Builds the app's package and device information: a device identifier made by encrypting the
 * login with device details, device and network descriptions, the service URLs and environment
 * read from a JSON config, and store-version checks. Subclasses supply the app name, version, code
 * and raw config text, and must call InitializeConfig before the URL and environment properties
 * are read, because those stay null or default until it runs. The device identifier is computed
 * once and then cached for the life of the instance.
 */
using Newtonsoft.Json;
using Plugin.LatestVersion;
using PriteTec.Core.Models.Enums;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace PriteTec.Core.Services
{
    public abstract class PackageServiceBase : IPackageService
    {
        private const string _hash = "HASH_PLACEHOLDER";
        private const string _saltKey = "SALT_PLACEHOLDER";
        private const string _ivKey = "IV_PLACEHOLDER16"; //16 characters

        /// <summary>
        /// Cached Base64 device identifier; once set, GetDeviceId returns it no matter which login
        /// is passed later.
        /// </summary>
        private string _deviceId;

        /// <summary>
        /// Raw JSON config text; once non-empty, InitializeConfig does nothing on later calls.
        /// </summary>
        private string _config;

        public abstract string AppName { get; }

        public abstract string AppVersion { get; }

        public abstract int AppCode { get; }

        public abstract string ReadConfigFromAssets();

        /// <summary>
        /// Returns null while nothing is cached and the login is null or empty; otherwise encrypts
        /// "login&amp;model name&amp;model no&amp;OS version" once and caches the Base64 result.
        /// </summary>
        public string GetDeviceId(string login)
        {
            if (string.IsNullOrEmpty(_deviceId) && !string.IsNullOrEmpty(login))
            {
                var saltKeyByteArray = Encoding.ASCII.GetBytes(_saltKey);
                var deviceIdKeyDeriveBytes = new Rfc2898DeriveBytes(_hash, saltKeyByteArray);
                // A 32-byte derived key selects 256-bit Rijndael, used with the default 128-bit
                // block and the 16-byte IV below.
                var byteArray = deviceIdKeyDeriveBytes.GetBytes(32);
                var symmetricKey = new RijndaelManaged()
                {
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.Zeros
                };

                var encryptor = symmetricKey.CreateEncryptor(byteArray, Encoding.ASCII.GetBytes(_ivKey));
                byte[] encrypted;
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        // With zero padding the output is the text's UTF-8 length rounded up to a
                        // multiple of 16, for example 40 bytes become 48 bytes and then 64 Base64
                        // characters.
                        var everything = $"{login}&{DeviceModelName}&{DeviceModelNo}&{DeviceOSVersion}";
                        var everythingByteArray = Encoding.UTF8.GetBytes(everything);
                        cryptoStream.Write(everythingByteArray, 0, everythingByteArray.Length);
                        // The final padded block is only written on FlushFinalBlock, so it has to
                        // run before ToArray or the last block would be missing.
                        cryptoStream.FlushFinalBlock();
                        encrypted = memoryStream.ToArray();
                        cryptoStream.Close();
                    }

                    memoryStream.Close();
                }
                _deviceId = Convert.ToBase64String(encrypted);
            }

            return _deviceId;
        }

        public virtual string DeviceModelName => $"{DeviceInfo.Idiom} {DeviceInfo.Manufacturer}";

        public virtual string DeviceModelNo => DeviceInfo.Model;

        /// <summary>
        /// Uses the first connection profile, or Unknown when there is none, followed by the
        /// network access state.
        /// </summary>
        public string NetworkProvider => $"{(Connectivity.ConnectionProfiles.Any() ? Connectivity.ConnectionProfiles.ElementAt(0) : ConnectionProfile.Unknown)} {Connectivity.NetworkAccess}";

        public virtual string DeviceOSVersion => $"{DeviceInfo.Platform} {DeviceInfo.VersionString}";


        public string PriteTecAuthUrl { get; private set; }

        public string PriteTecApiUrl { get; private set; }

        public string PriteTecAdminUrl { get; private set; }

        public AppEnvironment AppEnvironment { get; private set; }

        public string AblyAuthUrl => $"{PriteTecAuthUrl}/api/ably";

        public string TimesheetsPath => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        /// <summary>
        /// Reads the asset config once, falls back to a built-in Staging config when the assets
        /// return nothing, and then copies the four values into the properties.
        /// </summary>
        protected void InitializeConfig()
        {
            if (!string.IsNullOrEmpty(_config)) return;

            _config = ReadConfigFromAssets();

            if (string.IsNullOrEmpty(_config))
            {
                _config =
                    "{ \"AppEnvironment\":\"Staging\", \"PriteTecAuthUrl\": \"https://auth-staging.rosterhub.example\", \"PriteTecApiUrl\": \"https://mobile-api-staging.rosterhub.example\", \"PriteTecAdminUrl\": \"app-staging.rosterhub.example\" }";
            }

            dynamic config = JsonConvert.DeserializeObject(_config);

            PriteTecAuthUrl = config.PriteTecAuthUrl;

            PriteTecApiUrl = config.PriteTecApiUrl;

            PriteTecAdminUrl = config.PriteTecAdminUrl;

            // Parsing ignores case, and a missing or unknown environment name makes Enum.Parse
            // throw.
            AppEnvironment = (AppEnvironment)Enum.Parse(typeof(AppEnvironment), (string)config.AppEnvironment, true);
        }

        public Task<bool> IsUsingLatestVersion()
        {
            return CrossLatestVersion.Current.IsUsingLatestVersion();
        }

        public Task<string> GetLatestAvailableVersion()
        {
            return CrossLatestVersion.Current.GetLatestVersionNumber();
        }
    }
}
