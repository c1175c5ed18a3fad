/*
 * Online is the first AuthMode member, so a default AuthMode is Online, while AuthResult starts
 * with None.
 */
namespace PriteTec.Core.Models.Enums
{
    public enum AuthMode
    {
        Online,
        Offline,
        Authenticating,
        NoAuth
    }

    public enum AuthResult
    {
        None,
        Authenticated,
        UnAuthenticated,
        NoInternetConnection,
        NoSeafarer,
        SeafarerAccountReadError,
        SeafarerAccountUpdateError,
        AnotherUserAuthenticated,
        AuthClientError,
        ConnectionIssueError,
    }
}
