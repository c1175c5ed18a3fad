/*
 * Unknown comes first and is therefore the default value.
 */
namespace PriteTec.Core.Models.Enums
{
    public enum ComplianceState
    {
        Unknown,
        Compliant,
        NonCompliant,
        NonCompliantButResting
    }
}
