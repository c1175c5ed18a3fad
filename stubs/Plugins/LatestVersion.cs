// Stand-in for Xam.Plugin.LatestVersion (asks the app store for the published version).
// Answers from a setting: LatestVersion (null = the installed version is the latest). The installed version is the
// installed app's versionName, from the Android package manager as the plugin's Android build reads it.
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Plugin.LatestVersion
{
    public class LatestVersionImplementation
    {
        public string InstalledVersion => InstalledAppVersion() ?? Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "1.0.0";

        public string LatestVersion { get; set; }

        public Task<string> GetLatestVersionNumber() => Task.FromResult(LatestVersion ?? InstalledVersion);

        public Task<bool> IsUsingLatestVersion() =>
            Task.FromResult(Version.Parse(InstalledVersion) >= Version.Parse(LatestVersion ?? InstalledVersion));

        // Application.Context.PackageManager.GetPackageInfo(PackageName, 0).VersionName, looked up by name: this
        // netstandard stand-in has no reference to the Android one (null when no Android app hosts it).
        private static string InstalledAppVersion()
        {
            var context = Type.GetType("Android.App.Application, Mono.Android")?.GetProperty("Context")?.GetValue(null);
            var packageManager = context?.GetType().GetProperty("PackageManager").GetValue(context);
            var info = packageManager?.GetType().GetMethod("GetPackageInfo").Invoke(packageManager, new[] { context.GetType().GetProperty("PackageName").GetValue(context), 0 });
            return (string)info?.GetType().GetProperty("VersionName").GetValue(info);
        }
    }

    public static class CrossLatestVersion
    {
        public static LatestVersionImplementation Current { get; } = new LatestVersionImplementation();
    }
}
