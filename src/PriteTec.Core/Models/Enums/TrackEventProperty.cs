/*
 * Page is the default; values follow member order.
 */
namespace PriteTec.Core.Models.Enums
{
    public enum TrackEventProperty
    {
        Page,
        User,
        Action,
        Times,
        SwitchTime,
        JoinVesselDetails,
        DepartVesselDetails,
        LoginDetails,
        VersionUpdateDetails
    }
}
