using System;
using System.Net.Http;
using System.Threading.Tasks;
using PriteTec.Api.Mobile.Client.Contracts;

namespace PriteTec.Api.Mobile.Client
{
    /// <summary>
    /// The HttpClient passed in is shared and is never disposed by the client.
    /// </summary>
    public static class ClientFactory
    {
        /// <summary>The mobile API client on <paramref name="baseUrl"/>; each call sends the bearer token that <paramref name="token"/> gives at that call.</summary>
        public static IApiClient CreateApiClient(string baseUrl, HttpClient httpClient, Func<Task<string>> token)
            => new ApiClient(baseUrl, httpClient, token);
    }
}
