/*
 * Validation status values, declared in order from not used through fully validated.
 */
namespace PriteTec.Core.Models.Enums
{
    public enum ValidationStatus
    {
        NotUsed,
        NotValid,
        NotReady,
        NotSignedOff,
        SignedOff,
        FullyValidated
    }
}
