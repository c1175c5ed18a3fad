/*
 * Base for platform-specific ways to open the app's store listing.
 */
namespace PriteTec.Core.Services
{
    public abstract class DistributionPlatformService : IDistributionPlatformService
    {
        public abstract void LaunchToStore();
    }
}
