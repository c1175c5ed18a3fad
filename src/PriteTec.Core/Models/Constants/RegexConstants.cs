/*
 * Holds the patterns for checking signature text on timesheets.
 */
namespace PriteTec.Core.Models.Constants
{
    public static class RegexConstants
    {
        #region Constants

        public static class TimesheetsSignature
        {
            public const string CharacterRegex = @"^[\p{L}\s\'\-\,\.]+$";
            /// <summary>
            /// Requires one letter, an optional period, one whitespace character, then the same set
            /// CharacterRegex allows. "A. Bc" matches, while "AB Cd" fails because its second
            /// character is neither a period nor whitespace.
            /// </summary>
            public const string AbbreviationRegex = @"^[\p{L}]\.?\s[\p{L}\s\'\-\,\.]+$";
        }

        #endregion Constants
    }
}
