/*
 * Stores and reads an account's OIDC tokens and authentication id. SaveAccount takes a crew id
 * with either a login result or a refresh-token result.
 */
using IdentityModel.OidcClient;
using System.Threading.Tasks;

namespace PriteTec.Core.Services;

public interface IAccountService
{
    Task<string> GetIdentityToken();
    Task<string> GetAccessToken();
    Task<string> GetRefreshToken();
    Task<string> GetAuthenticationId();
    /// <summary>
    /// The expiration comes back as a string, not a DateTime.
    /// </summary>
    Task<string> GetAccessTokenExpiration();
    Task<bool> IsValidToken();
    Task SaveAccount(int crewId, LoginResult result);
    Task SaveAccount(int crewId, IdentityModel.OidcClient.Results.RefreshTokenResult result);
    void DeleteAccount();
}
