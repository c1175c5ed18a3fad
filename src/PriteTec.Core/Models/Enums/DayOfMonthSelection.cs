/*
 * Selected is first and so is the default value, while None comes last.
 */
namespace PriteTec.Core.Models.Enums
{
    public enum DayOfMonthSelection
    {
        Selected,
        Selectable,
        None
    }
}
