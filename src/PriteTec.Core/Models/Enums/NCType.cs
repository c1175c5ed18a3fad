/*
 * Only TwoDayDerogation has a Description attribute, which reflection can read as its display
 * text.
 */
using System.ComponentModel;

namespace PriteTec.Core.Models.Enums
{
    public enum NCType
    {
        None,
        MaxTotalWork24,
        MaxTotalWork7,
        MinContinuousRest24,
        MinTotalRest24,
        MinTotalRest7,
        [Description("2 Day Derogation")]
        TwoDayDerogation,
        MinTotalRest2Periods24,
    }
}
