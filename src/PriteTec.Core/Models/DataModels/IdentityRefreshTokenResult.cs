/*
 * Outcome of a token refresh: Success marks it Authenticated and keeps the OidcClient
 * RefreshTokenResult, while Failure records the caller's AuthResult and leaves RefreshTokenResult
 * null.
 */
using IdentityModel.OidcClient.Results;
using PriteTec.Core.Models.Enums;

namespace PriteTec.Core.Models.DataModels
{
    public class IdentityRefreshTokenResult
    {
        public AuthResult AuthResult { get; private set; }

        public RefreshTokenResult RefreshTokenResult { get; private set; }

        public static IdentityRefreshTokenResult Success(RefreshTokenResult refreshTokenResult)
            => new IdentityRefreshTokenResult { AuthResult = AuthResult.Authenticated, RefreshTokenResult = refreshTokenResult };

        public static IdentityRefreshTokenResult Failure(AuthResult authResult)
            => new IdentityRefreshTokenResult { AuthResult = authResult };
    }
}
