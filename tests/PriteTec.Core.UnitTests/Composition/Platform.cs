/*
 * Supplies the platform doubles for the composed core services. The package service serializes its
 * config from the given API and auth URLs. The messaging service records alert titles and page
 * keys instead of showing them, answering every two-button alert with a settable value. The store
 * counts how often it is launched.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PriteTec.Core.Services;

namespace PriteTec.Core.UnitTests.Composition
{
    /// <summary>The head's package service: its config (the head's Assets/config.json) names the given hosts.</summary>
    public class TestPackageService : PackageServiceBase
    {
        private readonly string _config;

        public TestPackageService(string apiUrl, string authUrl)
        {
            _config = JsonConvert.SerializeObject(new { AppEnvironment = "Staging", PriteTecAuthUrl = authUrl, PriteTecApiUrl = apiUrl, PriteTecAdminUrl = "127.0.0.1" });
            // Runs after _config is assigned, so ReadConfigFromAssets already returns the
            // serialized config when InitializeConfig runs.
            InitializeConfig();
        }

        public override string AppName => "PriteTec";

        public override string AppVersion => "1.0.0";

        public override int AppCode => 100023;

        public override string ReadConfigFromAssets() => _config;
    }

    /// <summary>The UI's messaging service: records alerts and navigation; answers alerts with <see cref="Answer"/>.</summary>
    public class RecordingMessagingService : IMessagingService
    {
        public List<string> Alerts { get; } = new List<string>();

        public List<string> Pages { get; } = new List<string>();

        public bool Answer { get; set; } = true;

        public string CurrentPage { get; set; }

        /// <summary>
        /// Navigation and modal pushes land in the same list, so a test sees the key but not which
        /// of the two was used.
        /// </summary>
        public void NavigateToPage(object sender, string page) => Pages.Add(page);

        public void PushModalPage(object sender, string page) => Pages.Add(page);

        public void PopModalPage(object sender) { }

        public void ReloadCurrentPage(object sender) { }

        /// <summary>
        /// Only the title is recorded; message and buttons are dropped.
        /// </summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            Alerts.Add(title);
            // Answer defaults to true, so a confirm alert is accepted unless a test sets it to
            // false.
            return Task.FromResult(Answer);
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            Alerts.Add(title);
            return Task.CompletedTask;
        }
    }

    /// <summary>The head's app-store launcher.</summary>
    public class TestStore : DistributionPlatformService
    {
        public int Launches { get; private set; }

        /// <summary>
        /// Counts calls instead of opening a store.
        /// </summary>
        public override void LaunchToStore() => Launches++;
    }
}
