/*
 * Drives sign-in, sign-out and token refresh against the identity client at the package's auth
 * URL, and turns each outcome into a result object carrying an AuthResult. Each public entry point
 * first asks the realtime service for an internet connection. Logout and refresh also require the
 * seafarer service to hold an account. An InvalidOperationException gets one more attempt after a
 * 200 ms pause. Other failures are reported through the reporter service with an Origin property
 * naming the operation. GetBearerToken falls back to RefreshToken whenever the stored token is not
 * valid.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using IdentityModel.OidcClient;
using PriteTec.Core.Clients;
using PriteTec.Core.Exceptions;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;

namespace PriteTec.Core.Services
{
    /// <summary>
    /// IdentityService is responsible for authentication
    /// </summary>
    public class IdentityService : IIdentityService
    {
        private readonly IAccountService _accountService;
        private readonly IRealtimeService _realtimeService;
        private readonly IPackageService _packageService;
        private readonly ISeafarerService _seafarerService;
        private readonly IAppCenterReporterService _appCenterReporterService;
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly IIdentityClient _identityClient;

        public IdentityService(IAccountService accountService,
            IRealtimeService realtimeService, IPackageService packageService,
            ISeafarerService seafarerService, IAppCenterReporterService appCenterReporterService,
            IIdentityClient identityClient, IDateTimeProviderService dateTimeProviderService)
        {
            _identityClient = identityClient;
            _realtimeService = realtimeService;
            _packageService = packageService;
            _accountService = accountService;
            _seafarerService = seafarerService;
            _appCenterReporterService = appCenterReporterService;
            _dateTimeProviderService = dateTimeProviderService;
        }

        /// <summary>
        /// To be consumed when there is internet connection
        /// </summary>
        /// <param name="isRetry">Whether the request is a retry or not (to set only if needed)</param>
        public async Task<IdentityLoginResult> OnlineLogin(bool isRetry = false)
        {
            // Checked before any network call, so an offline device gets NoInternetConnection
            // without touching the identity client.
            if (!_realtimeService.HasInternetConnection)
                return IdentityLoginResult.Failure(AuthResult.NoInternetConnection);

            try
            {
                // The client's result is inspected in order: error flag, user type claim, email
                // against any stored account, then name.
                var loginResult = await _identityClient.Login(_packageService.PriteTecAuthUrl);

                if (loginResult.IsError)
                {
                    OnLoginError(loginResult.Error);
                    return IdentityLoginResult.Failure(AuthResult.AuthClientError);
                }

                // Only users whose user_type claim equals Seafarer may log in. If the claim is
                // missing, reading Value throws and the general catch below returns
                // AuthClientError. If the claim is duplicated, SingleOrDefault throws
                // InvalidOperationException and so enters the retry path.
                if (loginResult.User.Claims.SingleOrDefault(c => c.Type == "user_type").Value != "Seafarer")
                    return IdentityLoginResult.Failure(AuthResult.NoSeafarer);

                // Compared case-insensitively below, so emails differing only in letter case count
                // as the same user, and a device with no stored account accepts any email.
                string userEmail = loginResult.User.Claims.SingleOrDefault(c => c.Type == "email").Value;

                // Check if this is another email authenticated (throw exception for this special case)
                if (_seafarerService.AccountExists &&
                    string.Compare(_seafarerService.Email, userEmail, StringComparison.OrdinalIgnoreCase) != 0)
                    return (IdentityLoginResult.Failure(AuthResult.AnotherUserAuthenticated));

                string fullName = loginResult.User.Claims.SingleOrDefault(c => c.Type == "name").Value;

                // The client result is handed back whole so the caller can keep its tokens;
                // nothing is saved here.
                return IdentityLoginResult.Success(fullName, loginResult);
            }
            catch (System.InvalidOperationException ex)
            {
                // isRetry is true only on the recursive call, so a login makes at most two client
                // attempts.
                if (isRetry)
                {
                    OnLoginError(ex.ToString());
                    return IdentityLoginResult.Failure(AuthResult.ConnectionIssueError);
                }

                // Blocks the current thread for 200 ms rather than awaiting a delay.
                System.Threading.Thread.Sleep(200);
                return await OnlineLogin(isRetry: true);
            }
            catch (Exception ex)
            {
                // Any other failure is reported with the app and UTC clock values and becomes
                // AuthClientError, with no retry.
                OnLoginError(ex.ToString());
                return IdentityLoginResult.Failure(AuthResult.AuthClientError);
            }
        }

        /// <summary>
        /// To be consumed when there is internet connection only - example when proceeding to SignOut
        /// </summary>
        public async Task<IdentityLogoutResult> Logout()
        {
            if (!_realtimeService.HasInternetConnection)
                return IdentityLogoutResult.Failure(AuthResult.NoInternetConnection);

            try
            {
                // Logout needs the stored identity token, so without an account it returns
                // UnAuthenticated instead of calling the client.
                if (!_seafarerService.AccountExists)
                    return IdentityLogoutResult.Failure(AuthResult.UnAuthenticated);

                string identityToken = await _accountService.GetIdentityToken();

                // The client builds the logout result itself; only exceptions are mapped here.
                return await _identityClient.Logout(identityToken, _packageService.PriteTecAuthUrl);
            }
            catch (Exception ex)
            {
                OnLogoutError(ex.ToString());
                return IdentityLogoutResult.Failure(AuthResult.Authenticated);
            }
        }

        public async Task<string> GetBearerToken()
        {
            // When the stored token is still valid no network call happens; otherwise a full, not
            // quick, refresh runs and its AuthResult decides.
            var isValidToken = await _accountService.IsValidToken();
            var authResult = isValidToken
                ? AuthResult.Authenticated
                : (await RefreshToken()).AuthResult;

            // Any result other than Authenticated, such as NoInternetConnection from the refresh,
            // yields a null token, so callers must handle null.
            string accessToken = authResult == AuthResult.Authenticated
                ? await _accountService.GetAccessToken()
                : null;
            return accessToken;
        }

        public async Task<IdentityRefreshTokenResult> RefreshToken()
		{
            return await RefreshToken(false);
        }

        /// <summary>
        /// Same flow as RefreshToken but through the client's QuickRefreshToken call.
        /// </summary>
        public async Task<IdentityRefreshTokenResult> QuickRefreshToken()
        {
            return await RefreshToken(true);
        }

        /// <summary>
        /// isQuickRefresh only chooses which client call is made; isRetry is set by the recursive
        /// call or by the cancellation branch below.
        /// </summary>
        private async Task<IdentityRefreshTokenResult> RefreshToken(bool isQuickRefresh, bool isRetry = false)
        {
            if (!_realtimeService.HasInternetConnection)
                return IdentityRefreshTokenResult.Failure(AuthResult.NoInternetConnection);

            if (!_seafarerService.AccountExists)
                return IdentityRefreshTokenResult.Failure(AuthResult.UnAuthenticated);

			try
			{
				var refreshToken = await _accountService.GetRefreshToken();

                // A missing or empty stored refresh token means the session cannot be renewed,
                // reported as UnAuthenticated.
                if (string.IsNullOrEmpty(refreshToken))
                    return IdentityRefreshTokenResult.Failure(AuthResult.UnAuthenticated);

                var refreshTokenResult = isQuickRefresh
                    ? await _identityClient.QuickRefreshToken(refreshToken, _packageService.PriteTecAuthUrl)
                    : await _identityClient.RefreshToken(refreshToken, _packageService.PriteTecAuthUrl);

                if (refreshTokenResult.IsError)
				{
                    // A cancelled request is rethrown as InvalidOperationException with isRetry
                    // already true, so the catch reports it and returns ConnectionIssueError at
                    // once instead of retrying. Other client errors end as UnAuthenticated.
                    if (refreshTokenResult.Error.Contains("task was canceled"))
                    {
                        isRetry = true;
                        throw new System.InvalidOperationException("RefreshToken error: " + refreshTokenResult.Error);
                    }

                    await OnRefreshTokenError(refreshTokenResult.Error);
                    return IdentityRefreshTokenResult.Failure(AuthResult.UnAuthenticated);
                }
                
                // The new tokens are stored against the current crew id before success is
                // returned.
                await _accountService.SaveAccount(_seafarerService.CrewId, refreshTokenResult);
                return IdentityRefreshTokenResult.Success(refreshTokenResult);
            }
            catch (System.InvalidOperationException ex)
            {
                if (isRetry)
                {
                    await OnRefreshTokenError(ex.ToString());
                    return IdentityRefreshTokenResult.Failure(AuthResult.ConnectionIssueError);
                }

                // One retry after a blocking 200 ms pause, keeping the same quick or full mode.
                System.Threading.Thread.Sleep(200);
				return await RefreshToken(isQuickRefresh, isRetry: true);
            }
            catch (Exception ex)
            {
                // Unexpected failures end the refresh as UnAuthenticated after reporting.
                await OnRefreshTokenError(ex.ToString());
                return IdentityRefreshTokenResult.Failure(AuthResult.UnAuthenticated);
            }
        }
        
        /// <summary>
        /// Adds the app's local and UTC clock readings ahead of the error text.
        /// </summary>
        private void OnLoginError(string error)
        {
            var attachments = new System.Collections.Generic.List<string>
            {
                $"Current time of the app: {_dateTimeProviderService.Now}",
                $"Current UTC time: {_dateTimeProviderService.UtcNow}",
                error
            };
            ReportIdentityException(origin: "OnlineLogin", attachments);
        }

        private void OnLogoutError(string error)
        {
            var attachments = new System.Collections.Generic.List<string>() { error };
            ReportIdentityException(origin: "Logout", attachments);
        }

        /// <summary>
        /// Also records the stored access token expiry, which is still the previous one because no
        /// failure path reaches SaveAccount.
        /// </summary>
        private async Task OnRefreshTokenError(string error)
        {
            var attachments = new System.Collections.Generic.List<string>
            {
                $"PreviousAccessTokenExpiration: { await _accountService.GetAccessTokenExpiration() }",
                $"Current time of the app: {_dateTimeProviderService.Now}",
                $"Current UTC time: {_dateTimeProviderService.UtcNow}",
                error
            };
            ReportIdentityException(origin: "RefreshToken", attachments);
        }

        /// <summary>
        /// Every identity report uses a new IdentityException, so only the Origin property and the
        /// attachments tell the operations apart.
        /// </summary>
        private void ReportIdentityException(string origin, System.Collections.Generic.List<string> attachments)
        {
            var properties = new System.Collections.Generic.Dictionary<string, string> { { "Origin", origin } };
            _appCenterReporterService.ReportException(new IdentityException(), attachments, properties);
        }
    }
}
