/*
 * Two severity levels; default(Severity) is Low because Low is 0.
 */
namespace PriteTec.Common
{
    public enum Severity
    {
        Low = 0,
        High = 1
    }
}
