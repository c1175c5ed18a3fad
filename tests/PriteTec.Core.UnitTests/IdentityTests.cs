using System;
using System.Threading.Tasks;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using PriteTec.Core.Clients;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.UnitTests.Composition;
using Xunit;

namespace PriteTec.Core.UnitTests
{
    public class IdentityTests
    {
        private static readonly DateTime Today = new DateTime(2024, 3, 13);

        // The sign-in service's side: it rotates both tokens on each refresh.
        private class RotatingIdentityClient : IIdentityClient
        {
            public DateTime Expiration { get; set; }

            public Task<LoginResult> Login(string priteTecAuthUrl) => throw new NotSupportedException();

            public Task<IdentityLogoutResult> Logout(string identityToken, string priteTecAuthUrl) => throw new NotSupportedException();

            public Task<RefreshTokenResult> RefreshToken(string refreshToken, string priteTecAuthUrl) =>
                Task.FromResult<RefreshTokenResult>(new Refreshed(refreshToken == "refresh-1" ? "refresh-2" : "refused", Expiration));

            public Task<RefreshTokenResult> QuickRefreshToken(string refreshToken, string priteTecAuthUrl) => RefreshToken(refreshToken, priteTecAuthUrl);
        }

        private class Refreshed : RefreshTokenResult
        {
            private readonly string _refreshToken;
            private readonly DateTime _expiration;

            public Refreshed(string refreshToken, DateTime expiration) => (_refreshToken, _expiration) = (refreshToken, expiration);

            public override string AccessToken => "access-2";
            public override string IdentityToken => "id-2";
            public override string RefreshToken => _refreshToken;
            public override DateTime AccessTokenExpiration => _expiration;
        }

        [Fact]
        public async Task An_expired_token_is_refreshed_and_the_new_tokens_are_kept()
        {
            using var app = new CoreApp { IdentityClient = new RotatingIdentityClient { Expiration = Today.AddHours(15) } };
            app.Clock.Now = Today.AddHours(12);
            Seed.SignedIn(app, Today);
            await Seed.Tokens(app, "auth-1");
            app.Clock.Now = Today.AddHours(14);

            Assert.Equal("access-2", await app.Identity.GetBearerToken());
            Assert.Equal("refresh-2", await app.Accounts.GetRefreshToken());
            Assert.True(await app.Accounts.IsValidToken());
        }
    }
}
