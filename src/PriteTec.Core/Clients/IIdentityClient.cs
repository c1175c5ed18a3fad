/*
 * Declares login, logout and two token refreshes against an identity server. The auth URL is
 * passed on every call, logout takes the identity token, and both refreshes take the refresh
 * token.
 */
using System.Threading.Tasks;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using PriteTec.Core.Models.DataModels;

namespace PriteTec.Core.Clients
{
    public interface IIdentityClient
    {
        #region Methods

        Task<LoginResult> Login(string priteTecAuthUrl);

        Task<IdentityLogoutResult> Logout(string identityToken, string priteTecAuthUrl);

        Task<RefreshTokenResult> RefreshToken(string refreshToken, string priteTecAuthUrl);

        Task<RefreshTokenResult> QuickRefreshToken(string refreshToken, string priteTecAuthUrl);

        #endregion Methods
    }
}
