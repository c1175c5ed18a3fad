/*
 * Runs the generated mobile API client against a local HttpListener on a free loopback port,
 * checking both the requests it sends and how it parses the replies. The constructor starts a
 * background Serve loop. For each request, that loop queues the method, path with query,
 * Authorization header and body, then replies with whatever status and body _answer holds at that
 * moment. Tests therefore set _answer just before each call. Dispose closes the listener, which
 * makes the pending GetContextAsync throw and ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PriteTec.Api.Mobile.Client;
using PriteTec.Api.Mobile.Client.Contracts;
using Xunit;

namespace PriteTec.Engines.UnitTests;

// The mobile API called as PriteTec.Core's MobileApiClient calls it, against a small HTTP listener on 127.0.0.1.
public sealed class ContractsTests : IDisposable
{
    readonly HttpListener _listener = new();
    /// <summary>
    /// Serve enqueues on the listener's thread while the tests read after their awaited calls,
    /// hence a concurrent queue.
    /// </summary>
    readonly ConcurrentQueue<(string Method, string Path, string Auth, string Body)> _requests = new();
    readonly HttpClient _http = new();
    readonly string _baseUrl;
    /// <summary>
    /// Incremented atomically by the token delegate, so the first token issued is token-1.
    /// </summary>
    int _tokens;
    (int Status, string Body) _answer;

    public ContractsTests()
    {
        // Binding to port 0 lets the OS choose a free port; the probe is stopped again so the
        // HttpListener can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        _baseUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        _listener.Prefixes.Add(_baseUrl);
        _listener.Start();
        _ = Task.Run(Serve);
    }

    async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            // GetContextAsync throws once Dispose closes the listener, and the loop then returns
            // without rethrowing.
            try { context = await _listener.GetContextAsync(); } catch { return; }
            // The body is read in full before replying so a test can inspect what the client
            // posted.
            var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            _requests.Enqueue((context.Request.HttpMethod, context.Request.Url.PathAndQuery, context.Request.Headers["Authorization"], body));
            // _answer is read per request, so each call gets the answer set just before it.
            var bytes = Encoding.UTF8.GetBytes(_answer.Body);
            context.Response.StatusCode = _answer.Status;
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }

    /// <summary>
    /// Each call to the token delegate yields a new value, so the Bearer header shows whether the
    /// client asked for a token on every request.
    /// </summary>
    IApiClient Client() => ClientFactory.CreateApiClient(_baseUrl, _http, () => Task.FromResult("token-" + Interlocked.Increment(ref _tokens)));

    [Fact]
    public async Task CurrentCrew_IsFetchedWithAFreshBearerTokenAndParsed()
    {
        var client = Client();
        _answer = (200, "{\"id\":7,\"firstName\":\"Ann\",\"lastName\":\"Lee\",\"workspaceId\":2,\"workHistories\":[{\"placeOfWorkId\":22,\"placeOfWork\":\"MV Aurora\",\"rankId\":3,\"rank\":\"Master\",\"activeFrom\":\"2024-03-01T00:00:00\",\"activeTo\":null,\"state\":\"SeaService\"}]}");
        var crew = await client.CrewCurrent_GetAsync();
        _answer = (200, "{\"versionNumber\":\"2.1.0\",\"severity\":\"Critical\"}");
        var version = await client.Versioning_GetAppVersionAsync();

        // Two calls carried two different tokens, in call order.
        Assert.Equal(new[] { ("GET", "/api/mobile/crew", "Bearer token-1"), ("GET", "/api/mobile/versioning/app", "Bearer token-2") },
            _requests.Select(r => (r.Method, r.Path, r.Auth)));
        Assert.Equal((7, "Ann", 2), (crew.Id.Value, crew.FirstName, crew.WorkspaceId.Value));
        var history = crew.WorkHistories.Single();
        Assert.Equal((22, "Master", new DateTime(2024, 3, 1), WorkHistoryState.SeaService), (history.PlaceOfWorkId.Value, history.Rank, history.ActiveFrom.Value, history.State.Value));
        Assert.Null(history.ActiveTo);
        Assert.Equal(("2.1.0", Severity.Critical), (version.VersionNumber, version.Severity.Value));
    }

    [Fact]
    public async Task FailedCalls_ThrowTheErrorResponseWhenTheBodyHoldsOne()
    {
        var client = Client();
        // A 400 whose body parses as an ErrorResponse surfaces as ApiException<ErrorResponse>,
        // carrying the parsed error code and message.
        _answer = (400, "{\"errorCode\":4,\"errorMessage\":\"Hours are recorded after this date.\"}");
        var refused = await Assert.ThrowsAsync<ApiException<ErrorResponse>>(() => client.WorkHistory_OnboardAsync(false,
            new OnboardingAction { Date = new DateTime(2024, 3, 6), PlaceOfWorkId = 22, RankId = 3, Watchkeeper = true }));
        Assert.Equal((400, 4, "Hours are recorded after this date."), (refused.StatusCode, refused.Result.ErrorCode.Value, refused.Result.ErrorMessage));
        var (method, path, _, body) = _requests.Single();
        // The boolean argument becomes the skipHourRecordValidation query parameter, and the
        // action is posted as JSON with camelCase names.
        Assert.Equal(("POST", "/api/mobile/work-history/onboard?skipHourRecordValidation=false"), (method, path));
        Assert.Contains("\"placeOfWorkId\":22", body);

        // A body that isn't JSON yields the untyped ApiException carrying the raw response text.
        _answer = (500, "Internal Server Error");
        var failed = await Assert.ThrowsAsync<ApiException>(() => client.PlacesOfWork_GetRanksAsync(22));
        Assert.Equal((500, "Internal Server Error"), (failed.StatusCode, failed.Response));
    }

    public void Dispose()
    {
        _listener.Close();
        _http.Dispose();
    }
}
