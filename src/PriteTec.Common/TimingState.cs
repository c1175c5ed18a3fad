/*
 * Timing states numbered 1 to 3; the default value 0 matches no member.
 */
namespace PriteTec.Common
{ 
    public enum TimingState
    {
        Watchkeeping = 1,
        Unpaid = 2,
        Sleep = 3
    }
}
