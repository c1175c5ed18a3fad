/*
 * Manifest resource names of the licence text files, one constant per platform: Android and iOS.
 */
namespace PriteTec.Core.Models.Constants
{
    public class EmbeddedResourceConstants
    {
        public static class LicenceResourceFileName
        {
            public const string Android = "PriteTec.Core.Resources.licence.android.txt";
            public const string iOS = "PriteTec.Core.Resources.licence.ios.txt";
        }
    }
}
