/*
 * Sign-off states numbered 1 to 4, so the default value 0 matches no member.
 */
using System.ComponentModel;

namespace PriteTec.Common
{
    public enum SignOffStatus
    {
        [Description("Not Signed")]
        NotSigned = 1,
        [Description("Awaiting approval")]
        Pending,
        Approved,
        Revoked
    }
}
