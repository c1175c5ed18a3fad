/*
 * Names the kinds of rule breach a nonconformity records.
 */
namespace Compliance.Core.Models;

public enum NonConformityType
{
    MaxTotalWork24,
    MaxTotalWork7,
    MinContinuousRest24,
    MinTotalRest24,
    MinTotalRest7,
    /// <summary>
    /// The values skip 5 and 6; the first five are 0 to 4.
    /// </summary>
    TwoDayDerogation = 7,
    MinTotalRest2Periods24 = 8
}
