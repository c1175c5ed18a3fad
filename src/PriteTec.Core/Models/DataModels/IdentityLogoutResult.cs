/*
 * Outcome of a logout: Success sets AuthResult to UnAuthenticated, while Failure stores whatever
 * AuthResult the caller passes.
 */
using PriteTec.Core.Models.Enums;

namespace PriteTec.Core.Models.DataModels
{
    public class IdentityLogoutResult
    {
        public AuthResult AuthResult { get; private set; }
        public static IdentityLogoutResult Success()
            => new IdentityLogoutResult { AuthResult = AuthResult.UnAuthenticated };

        public static IdentityLogoutResult Failure(AuthResult authResult)
            => new IdentityLogoutResult { AuthResult = authResult };
    }
}
