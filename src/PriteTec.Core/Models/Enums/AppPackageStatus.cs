/*
 * None is the default. Stored by member name, as MockAppPackageStatus does, so renaming a member
 * changes stored text.
 */
namespace PriteTec.Core.Models.Enums
{
    public enum AppPackageStatus
    {
        None,
        NewCleanInstallation,
        NewerVersionInstalled,
        OlderVersionInstalled,
        SameVersionAsInstalled
    }
}
