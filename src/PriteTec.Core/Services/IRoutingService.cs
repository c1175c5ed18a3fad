/*
 * Declared in PriteTec.Services, not PriteTec.Core.Services like its neighbours.
 */
namespace PriteTec.Services;

public interface IRoutingService
{
    void SetupRouting();
}
