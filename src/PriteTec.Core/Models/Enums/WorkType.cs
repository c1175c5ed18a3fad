/*
 * Fixed string values for the three work types, used instead of an enum.
 */
namespace PriteTec.Core.Models.Enums;

public static class WorkType
{
    public const string Work = "Work";
    public const string Rest = "Rest";
    public const string Other = "Other";
}
