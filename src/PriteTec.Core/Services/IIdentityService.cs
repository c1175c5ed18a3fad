/*
 * Handles identity: online login, logout, full or quick token refresh, and the bearer token.
 */
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using System.Net.Http;
using System.Threading.Tasks;

namespace PriteTec.Core.Services
{
    public interface IIdentityService
    {
        /// <summary>
        /// isRetry defaults to false when it is left out.
        /// </summary>
        Task<IdentityLoginResult> OnlineLogin(bool isRetry = false);
        Task<IdentityLogoutResult> Logout();
        Task<IdentityRefreshTokenResult> RefreshToken();
        Task<IdentityRefreshTokenResult> QuickRefreshToken();
        Task<string> GetBearerToken();
    }
}
