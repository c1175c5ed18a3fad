using System.ComponentModel;

namespace PriteTec.Common
{
    public enum MobileSyncState
    {
        /// <summary>
        /// Has no Description, so GetDescription returns "Synchronised".
        /// </summary>
        Synchronised,
        [Description("Not synchronised")]
        NotSynchronised,
        [Description("Account locked")]
        AccountLocked
    }
}
