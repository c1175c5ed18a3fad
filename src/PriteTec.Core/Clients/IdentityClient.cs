/*
 * Builds an OpenID Connect client on each call from the given authority and uses it for login,
 * token refresh and logout, with the injected browser handling the interactive steps. Logout takes
 * a different path per platform. On iOS it requests the end-session URL directly over HTTP. On
 * Android it starts a hidden-browser logout without awaiting it. Logout failures report the user
 * as still authenticated.
 */
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IdentityModel.OidcClient.Results;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace PriteTec.Core.Clients
{
    public class IdentityClient : IIdentityClient
    {
        /// <summary>
        /// Used as both the redirect URI and the post-logout redirect URI, so both flows return
        /// through the same callback.
        /// </summary>
        private const string _redirectUri = "io.identitymodel.native://callback";

        private readonly IBrowser _browser;

        public IdentityClient(IBrowser browser)
        {
            _browser = browser;
        }

        public async Task<LoginResult> Login(string priteTecAuthUrl)
        {
            // Login and the normal refresh use a 10-second backchannel timeout.
            return await Initialize(priteTecAuthUrl, 10).LoginAsync();
        }

        public async Task<IdentityLogoutResult> Logout(string identityToken, string priteTecAuthUrl)
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                return await LogoutAndroid(identityToken, priteTecAuthUrl);
            }

            return await LogoutiOS(identityToken, priteTecAuthUrl);
        }

        private async Task<IdentityLogoutResult> LogoutiOS(string identityToken, string priteTecAuthUrl)
        {
            // PrepareLogoutAsync only builds the end-session URL; the GET below performs the
            // logout without any browser.
            var startUrl = await Initialize(priteTecAuthUrl, 10).PrepareLogoutAsync(new LogoutRequest
            {
                IdTokenHint = identityToken,
                BrowserDisplayMode = DisplayMode.Hidden
            });

            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(startUrl);

                // Only a 200 counts as success. Any other status reports failure, and exceptions
                // from GetAsync propagate to the caller.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return IdentityLogoutResult.Success();
                }
                else
                {
                    return IdentityLogoutResult.Failure(AuthResult.Authenticated);
                }
            }
        }

        private async Task<IdentityLogoutResult> LogoutAndroid(string identityToken, string priteTecAuthUrl)
        {
            try
            {
#pragma warning disable 4014
                // The logout task is started but not awaited. The method waits 500 ms and then
                // returns success, so the result does not reflect how the logout task itself ends.
                Initialize(priteTecAuthUrl, 10).LogoutAsync(new LogoutRequest
                {
                    IdTokenHint = identityToken,
                    BrowserDisplayMode = DisplayMode.Hidden
                });
#pragma warning restore 4014

                await Task.Delay(500);

                return IdentityLogoutResult.Success();
            }
            catch
            {
                return IdentityLogoutResult.Failure(AuthResult.Authenticated);
            }
        }

        public async Task<RefreshTokenResult> RefreshToken(string refreshToken, string priteTecAuthUrl)
        {
            return await Initialize(priteTecAuthUrl, 10).RefreshTokenAsync(refreshToken);
        }

        public async Task<RefreshTokenResult> QuickRefreshToken(string refreshToken, string priteTecAuthUrl)
        {
            // Same as RefreshToken, but with a 3-second backchannel timeout.
            return await Initialize(priteTecAuthUrl, 3).RefreshTokenAsync(refreshToken);
        }

        /// <summary>
        /// backchannelTimeout is in seconds and bounds the client's HTTP calls to the authority.
        /// </summary>
        private OidcClient Initialize(string priteTecAuthUrl, double backchannelTimeout)
        {
            // FilterClaims is false, so every claim is kept. LoadProfile is true, so the userinfo
            // endpoint is also queried after login.
            var options = new OidcClientOptions
            {
                Authority = priteTecAuthUrl,
                ClientId = "pritetecmobile",
                Scope = "openid email profile mobiledata offline_access auth",
                RedirectUri = _redirectUri,
                ResponseMode = OidcClientOptions.AuthorizeResponseMode.Redirect,
                PostLogoutRedirectUri = _redirectUri,
                FilterClaims = false,
                Flow = OidcClientOptions.AuthenticationFlow.AuthorizationCode,
                LoadProfile = true,
                BackchannelTimeout = TimeSpan.FromSeconds(backchannelTimeout),
                Policy =
                {
                    Discovery =
                    {
                        ValidateIssuerName = false,
                        ValidateEndpoints = false
                    }
                }
            };

            // The clock skew tolerance is widened by one day on top of the library default.
            options.ClockSkew = options.ClockSkew.Add(TimeSpan.FromDays(1));

            options.Browser = _browser;

            return new OidcClient(options);
        }
    }
}
