/*
 * Outcome of a login: Success marks it Authenticated and keeps the username and OidcClient
 * LoginResult, while Failure stores the given AuthResult and leaves both null. The properties have
 * private setters, so only these factories fill them.
 */
using IdentityModel.OidcClient;
using PriteTec.Core.Models.Enums;

namespace PriteTec.Core.Models.DataModels
{
    public class IdentityLoginResult
    {
        public AuthResult AuthResult { get; private set; }

        public LoginResult LoginResult { get; private set; }

        public string Username { get; private set; }
        public static IdentityLoginResult Success(string username, LoginResult loginResult)
            => new IdentityLoginResult { AuthResult = AuthResult.Authenticated, LoginResult = loginResult, Username = username };

        public static IdentityLoginResult Failure(AuthResult authResult) 
            => new IdentityLoginResult { AuthResult = authResult };

    }
}
