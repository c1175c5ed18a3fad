/*
 * Test bases with implicit values: MLC 0, STCW 1, USLW8104 2.
 */
namespace PriteTec.Common
{
    public enum TestBasis
    {
        MLC,
        STCW,
        USLW8104
    }
}
