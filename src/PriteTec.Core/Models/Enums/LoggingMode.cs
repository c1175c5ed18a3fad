/*
 * A static class of string constants, not an enum, so values are compared as text.
 */
namespace PriteTec.Core.Models.Enums
{
    public static class LoggingMode
    {
        public const string Auto = "Auto";
        public const string Manual = "Manual";
    }
}
