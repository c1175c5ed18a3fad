/*
 * Regime basis options: Rest is 0 and Work is 1.
 */
namespace PriteTec.Common
{
    public enum RegimeBasis
    {
        Rest = 0,
        Work = 1
    }
}
