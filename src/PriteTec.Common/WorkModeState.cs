/*
 * Work modes Automatic 1 and Manual 2; the default 0 is unnamed.
 */
namespace PriteTec.Common
{
    public enum WorkModeState
    {
        Automatic = 1,
        Manual = 2
    }
}
