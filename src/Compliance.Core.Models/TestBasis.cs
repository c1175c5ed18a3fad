/*
 * The three test bases a regime can be checked against.
 */
namespace Compliance.Core.Models;

public enum TestBasis
{
    MLC,
    STCW,
    USLW8104
}
