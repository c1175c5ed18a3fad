// Test doubles of the platform services the Android head registers before it constructs App.
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;
using PriteTec.Core.Services;

namespace PriteTec.AppUnitTests
{
    /// <summary>
    /// Every sign-in is answered as cancelled by the user, so no browser login flow ever completes.
    /// </summary>
    internal class TestBrowser : IBrowser
    {
        public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
            => Task.FromResult(new BrowserResult { ResultType = BrowserResultType.UserCancel });
    }

    internal class TestPackageService : PackageServiceBase
    {
        /// <summary>
        /// Loads the fixed config below as soon as the double is built.
        /// </summary>
        public TestPackageService() => InitializeConfig();

        public override string AppName => "PriteTec";

        public override string AppVersion => "1.0.0";

        public override int AppCode => 100100;

        /// <summary>
        /// Staging environment with loopback auth and API hosts.
        /// </summary>
        public override string ReadConfigFromAssets()
            => "{ \"AppEnvironment\": \"Staging\", \"PriteTecAuthUrl\": \"http://localhost\", \"PriteTecApiUrl\": \"http://localhost\", \"PriteTecAdminUrl\": \"localhost\" }";
    }

    internal class TestImageProcessingService : IImageProcessingService
    {
        /// <summary>
        /// Returns the input unchanged, without compressing it.
        /// </summary>
        public byte[] CompressImage(byte[] data) => data;
    }

    internal class TestFileService : FileServiceBase
    {
    }

    internal class TestDistributionPlatformService : DistributionPlatformService
    {
        /// <summary>
        /// Does nothing, so launching the store has no effect.
        /// </summary>
        public override void LaunchToStore()
        {
        }
    }
}
