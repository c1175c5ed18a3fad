/*
 * Parses both strings with System.Version, which throws on malformed input, and returns true only
 * when targetVersion is strictly newer.
 */
using System;

namespace PriteTec.Core.Helpers
{
    public static class VersionExtension
    {
        public static bool IsVersionGreaterThan(this string targetVersion, string currentVersion)
        {
            var target = new Version(targetVersion);
            var current = new Version(currentVersion);

            return target.CompareTo(current) > 0;
        }
    }
}
