/*
 * Lists color names as string constants for code that looks colors up by name.
 */
namespace PriteTec.Core.Models.Constants
{
    public static class ColorConstants
    {
        #region Constants

        /// <summary>
        /// Each value is spelled exactly like its constant name, so keep the two in step when
        /// renaming.
        /// </summary>
        public static class ColorNames
        {
            public const string Red = "Red";
            public const string Orange = "Orange";
            public const string Green = "Green";
            public const string Blue = "Blue";
            public const string Danube = "Danube";
            public const string DarkGray = "DarkGray";
            public const string LightGray = "LightGray";
            public const string OffWhite = "OffWhite";
            public const string White = "White";
            public const string Black = "Black";
            public const string Yellow = "Yellow";
        }

        #endregion Constants
    }
}
