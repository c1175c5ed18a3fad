/*
 * Structure models with plural descriptions: Hub shows "Hubs" and Vessel shows "Vessels".
 */
using System.ComponentModel;

namespace PriteTec.Common
{
    public enum StructureModel
    {
        [Description("Hubs")]
        Hub,
        [Description("Vessels")]
        Vessel
    }
}
