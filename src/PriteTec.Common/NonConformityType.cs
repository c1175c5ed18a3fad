namespace PriteTec.Common
{
    /// <summary>
    /// Values are explicit, so inserting a member changes no existing number.
    /// </summary>
    public enum NonConformityType
    {
        MaxTotalWork24 = 0,
        MaxTotalWork7 = 1,
        MinContinuousRest24 = 2,
        MinTotalRest24 = 3,
        MinTotalRest7 = 4,
        OPA9024 = 5,
        OPA9072 = 6,
        TwoDayDerogation = 7,
        MinTotalRest2Periods24 = 8
    }
}
