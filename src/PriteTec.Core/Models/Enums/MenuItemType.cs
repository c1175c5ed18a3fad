/*
 * Today is first, so a default MenuItemType is Today.
 */
namespace PriteTec.Core.Models.Enums
{
    public enum MenuItemType
    {
        Today,
        Dashboard,
        TimeEntry,
        Timesheets,
        DepartVessel,
        JoinVessel,
        Settings,
        Help,
        About
    }
}
