/*
 * Keeps OIDC login tokens in a key-value store, one set per crew member, under keys made of the
 * crew id, an underscore and one of the five key-name constants. The getters and DeleteAccount
 * find the crew id through the seafarer service's current seafarer. Both SaveAccount overloads
 * instead take the crew id as a parameter, so saving under an id other than the current seafarer's
 * leaves the getters reading different keys. IsValidToken builds on GetAccessTokenExpiration and
 * reads back the expiration text that SaveAccount wrote.
 */
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace PriteTec.Core.Services
{
    public class AccountService : IAccountService
    {
        /// <summary>
        /// Each constant equals its own name through nameof and forms the suffix of a storage key;
        /// for crew id 42 the access token lives under "42_AccessToken". Renaming a constant
        /// changes its key, and values already stored under the old key are no longer found.
        /// </summary>
        public const string AccessToken = nameof(AccessToken);
        public const string IdentityToken = nameof(IdentityToken);
        public const string RefreshToken = nameof(RefreshToken);
        public const string AccessTokenExpiration = nameof(AccessTokenExpiration);
        public const string AuthenticationId = nameof(AuthenticationId);
        private readonly ISeafarerService _seafarerService;
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly Core.Clients.IStorageClient _storageClient;

        public AccountService(ISeafarerService seafarerService, IDateTimeProviderService dateTimeProviderService,
            Core.Clients.IStorageClient storageClient)
        {
            _seafarerService = seafarerService;
            _dateTimeProviderService = dateTimeProviderService;
            _storageClient = storageClient;
        }

        public async Task<string> GetIdentityToken()
        {
            // With no current seafarer the getter returns null without touching storage; the four
            // getters below follow the same pattern.
            var crewId = _seafarerService.GetSeafarer()?.CrewId;
            return crewId != null
                ? await _storageClient.GetAsync($"{crewId}_{IdentityToken}")
                : null;
        }

        public async Task<string> GetAccessToken()
        {
            var crewId = _seafarerService.GetSeafarer()?.CrewId;
            return crewId != null
                ? await _storageClient.GetAsync($"{crewId}_{AccessToken}")
                : null;
        }

        public async Task<string> GetRefreshToken()
        {
            var crewId = _seafarerService.GetSeafarer()?.CrewId;
            return crewId != null
                ? await _storageClient.GetAsync($"{crewId}_{RefreshToken}")
                : null;
        }

        public async Task<string> GetAuthenticationId()
        {
            var crewId = _seafarerService.GetSeafarer()?.CrewId;
            return crewId != null
                ? await _storageClient.GetAsync($"{crewId}_{AuthenticationId}")
                : null;
        }

        public async Task<string> GetAccessTokenExpiration()
        {
            var crewId = _seafarerService.GetSeafarer()?.CrewId;
            return crewId != null
                ? await _storageClient.GetAsync($"{crewId}_{AccessTokenExpiration}")
                : null;
        }

        public async Task<bool> IsValidToken()
        {
            // A missing, null or unparseable value makes TryParse fail, so the method answers
            // false rather than throwing.
            var expiration = await GetAccessTokenExpiration();
            // The token counts as valid only while the provider's Now is strictly earlier than the
            // stored moment, so a token expiring exactly now is treated as expired.
            return DateTime.TryParse(expiration, out var expirationDate) &&
                   _dateTimeProviderService.Now < expirationDate;
        }

        public async Task SaveAccount(int crewId, LoginResult result)
        {
            // The five writes are started without being awaited one by one and are awaited
            // together below, so they run concurrently and the method completes once all of them
            // finish.
            var saveAccessTokenTask = _storageClient.SetAsync($"{crewId}_{AccessToken}", result.AccessToken);
            var saveIdentityTokenTask = _storageClient.SetAsync($"{crewId}_{IdentityToken}", result.IdentityToken);
            var saveRefreshTokenTask = _storageClient.SetAsync($"{crewId}_{RefreshToken}", result.RefreshToken);
            var saveExpirationTokenTask =
                _storageClient.SetAsync($"{crewId}_{AccessTokenExpiration}",
                    result.AccessTokenExpiration.ToString());
            // The authentication id is the value of the single "sub" claim of the logged-in user.
            var saveAuthenticationIdTask =
                _storageClient.SetAsync($"{crewId}_{AuthenticationId}",
                    result.User?.Claims?.SingleOrDefault(c => c.Type == "sub").Value);
            await Task.WhenAll(saveAccessTokenTask, saveIdentityTokenTask, saveRefreshTokenTask,
                saveExpirationTokenTask, saveAuthenticationIdTask);
        }

        /// <summary>
        /// A refresh result carries no user, so this overload writes four keys and leaves any
        /// stored AuthenticationId as it was.
        /// </summary>
        public async Task SaveAccount(int crewId, RefreshTokenResult result)
        {
            var saveAccessTokenTask = _storageClient.SetAsync($"{crewId}_{AccessToken}", result.AccessToken);
            var saveIdentityTokenTask = _storageClient.SetAsync($"{crewId}_{IdentityToken}", result.IdentityToken);
            var saveRefreshTokenTask = _storageClient.SetAsync($"{crewId}_{RefreshToken}", result.RefreshToken);
            var saveExpirationTokenTask = _storageClient.SetAsync($"{crewId}_{AccessTokenExpiration}",
                result.AccessTokenExpiration.ToString());
            await Task.WhenAll(saveAccessTokenTask, saveIdentityTokenTask, saveRefreshTokenTask,
                saveExpirationTokenTask);
        }

        public void DeleteAccount()
        {
            // Nothing is removed when there is no current seafarer, and only the current
            // seafarer's five keys are removed otherwise.
            var crewId = _seafarerService.GetSeafarer()?.CrewId;
            if (crewId == null)
            {
                return;
            }

            _storageClient.Remove($"{crewId}_{AccessToken}");
            _storageClient.Remove($"{crewId}_{IdentityToken}");
            _storageClient.Remove($"{crewId}_{RefreshToken}");
            _storageClient.Remove($"{crewId}_{AccessTokenExpiration}");
            _storageClient.Remove($"{crewId}_{AuthenticationId}");
        }
    }
}
