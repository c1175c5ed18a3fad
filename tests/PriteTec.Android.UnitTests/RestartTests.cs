using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace PriteTec.Droid.UnitTests
{
    // The app started again and again on one phone: each start a new process, as on Android, run by the launcher
    // (examples/Launcher) on one installed package folder, against the stand-in server hosted here on a free port.
    public class RestartTests : IAsyncLifetime
    {
        WebApplication _server;
        string _apk;

        public async Task InitializeAsync()
        {
            _server = PriteTec.Server.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await _server.StartAsync();
            // Every start in a test runs on this one installed folder, as on one phone.
            _apk = Apk.Folder(Apk.Config(_server.Urls.First()));
        }

        public async Task DisposeAsync() => await _server.DisposeAsync();

        [Fact]
        public async Task NextStartsKeepTheAccountOnlineAndOffline()
        {
            Assert.Equal("GetStartedPage", Start());
            Assert.Equal("MasterDetail > TodayPage", Start());

            // With the server stopped the third start is offline and must still reach the main
            // page.
            await _server.StopAsync();
            Assert.Equal("MasterDetail > TodayPage", Start());
        }

        [Fact]
        public void FirstStartAfterAnUpdateShowsWhatIsNewOnce()
        {
            Assert.Equal("GetStartedPage", Start());

            var manifest = Path.Combine(_apk, "AndroidManifest.xml");
            // The text must match the built manifest exactly. Otherwise the file stays unchanged
            // and no update is seen.
            File.WriteAllText(manifest, File.ReadAllText(manifest)
                .Replace("android:versionCode=\"204000\" android:versionName=\"2.4.0\"", "android:versionCode=\"205000\" android:versionName=\"2.5.0\""));
            Assert.Equal("WhatIsNewPage", Start());
            Assert.Equal("MasterDetail > TodayPage", Start());
        }

        // The last page the launcher saw shown before it stopped (the launcher as built beside these tests).
        string Start()
        {
            // Swaps the test project's path segment for the launcher's, so both must be built to
            // matching configuration and framework folders.
            var built = AppContext.BaseDirectory.Replace(Path.Combine("tests", "PriteTec.Android.UnitTests"), Path.Combine("examples", "Launcher"));
            var launcher = Process.Start(new ProcessStartInfo("dotnet", new[] { Path.Combine(built, "Launcher.dll"), _apk })
                { RedirectStandardOutput = true, RedirectStandardInput = true });
            // Output is read to the end before WaitForExit, so a full pipe can't stall the
            // launcher. Last throws if no page-shown line was printed.
            var shown = launcher.StandardOutput.ReadToEnd().Split('\n').Last(line => line.StartsWith("[launcher] page shown: "));
            launcher.WaitForExit();
            return shown.Substring("[launcher] page shown: ".Length).Trim();
        }
    }
}
