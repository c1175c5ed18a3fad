/*
 * Exposes two watchkeeper flags and a method to validate a new pair.
 */
namespace PriteTec.Core.ViewModels
{
    public interface IWatchkeeperDetails
    {
        bool Watchkeeper { get; }
        bool NwkHoursMayVary { get; }
        void ValidateWatchkeeperDetails(bool watchkeeper, bool nwkHoursMayVary);
    }
}
