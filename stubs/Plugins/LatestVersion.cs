// Stand-in for Xam.Plugin.LatestVersion (asks the app store for the published version).
// Answers from a setting: LatestVersion (null = the installed version is the latest).
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Plugin.LatestVersion
{
    public class LatestVersionImplementation
    {
        public string InstalledVersion { get; set; } = Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "1.0.0";

        public string LatestVersion { get; set; }

        public Task<string> GetLatestVersionNumber() => Task.FromResult(LatestVersion ?? InstalledVersion);

        public Task<bool> IsUsingLatestVersion() =>
            Task.FromResult(Version.Parse(InstalledVersion) >= Version.Parse(LatestVersion ?? InstalledVersion));
    }

    public static class CrossLatestVersion
    {
        public static LatestVersionImplementation Current { get; } = new LatestVersionImplementation();
    }
}
