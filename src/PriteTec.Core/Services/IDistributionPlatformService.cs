/*
 * Single-member contract for opening the app's store listing.
 */
namespace PriteTec.Core.Services;

public interface IDistributionPlatformService
{
    void LaunchToStore();
}
