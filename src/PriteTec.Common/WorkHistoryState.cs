/*
 * Work-history states numbered 1 to 8. GetDescription gives spaced text such as "Off Pay" for
 * OffPay, and the plain name for undecorated members.
 */
using System.ComponentModel;

namespace PriteTec.Common
{
    public enum WorkHistoryState
    {
        [Description("Sea Service")]
        SeaService = 1,
        [Description("Left Company")]
        LeftCompany = 2,
        Training = 3,
        [Description("Off Pay")]
        OffPay = 4,
        [Description("On Leave")]
        OnLeave = 5,
        Secondment = 6,
        Sick = 7,
        [Description("Other")]
        Other = 8,
    }
}
