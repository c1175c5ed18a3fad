// The HTTP client of the mobile API (NSwag style). Every call sends "Authorization: Bearer <token>" with the
// token the factory's func gives at that call. Bodies and results are JSON (Newtonsoft: camelCase property
// names as in Contracts.cs, enums as strings, DateTime ISO 8601, TimeSpan "hh:mm:ss"); dates in the query are
// "yyyy-MM-ddTHH:mm:ss". A 2xx answer is success; any other throws ApiException<ErrorResponse> when the body is
// an ErrorResponse {errorCode, errorMessage}, else ApiException.
// Routes, relative to the base URL (method path [query] (body) -> result):
//   GET  api/mobile/crew                                              -> Crew
//   GET  api/mobile/crew/schedules [dateFilter]                       -> CrewSchedule[]
//   GET  api/mobile/crew/access-status [deviceId]                     -> CrewSchedule[]
//   GET  api/mobile/crew/timesheet-signoff-document [start, end]      -> PDF bytes
//   GET  api/mobile/history/{id}/work-histories [dateFilter]          -> WorkHistory[]
//   GET  api/mobile/history/{id}/time-entry [dateFilter]              -> TimeEntry
//   GET  api/mobile/history/{id}/timesheet-signoffs [dateFilter]      -> TimesheetSignOff[]
//   GET  api/mobile/places-of-work/{id}/regimes [dateFilter]          -> DatedRegime[]
//   GET  api/mobile/places-of-work/{id}/ranks                         -> Rank[]
//   POST api/mobile/reports/render (ReportRenderRequest)              -> ReportRenderResponse
//   GET  api/mobile/reports/render/{viewId}/progress                  -> bool
//   GET  api/mobile/reports/{documentId}/pdf                          -> PDF bytes
//   GET  api/mobile/versioning/api                                    -> string
//   GET  api/mobile/versioning/app                                    -> AppVersionInfo
//   PUT  api/mobile/versioning/app (AppVersionInfo)                   -> nothing
//   POST api/mobile/work-history/onboard [skipHourRecordValidation] (OnboardingAction)  -> nothing
//   PUT  api/mobile/work-history/offboard [skipHourRecordValidation] (OffboardingAction) -> nothing
//   POST api/mobile/work-history/depart [skipHourRecordValidation] (DepartureAction)    -> nothing
//   GET  api/mobile/workspace/structure-model                         -> StructureModel
//   GET  api/mobile/workspace/hubs                                    -> Hub[]
//   GET  api/mobile/workspace/vessels                                 -> Vessel[]
//   GET  api/mobile/workspace/settings [filterBy]                     -> {string: bool}
namespace PriteTec.Api.Mobile.Client.Contracts
{
    using System = global::System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    public partial class ApiClient : IApiClient
    {
        /// <summary>
        /// Supplied by the caller and used for every request. The client only sends through it and
        /// does not set its timeout or default headers.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Invoked and awaited once per request, before the request is sent, so each call picks up
        /// whatever token the func returns at that moment. The string goes into the Bearer header
        /// unchanged.
        /// </summary>
        private readonly System.Func<Task<string>> _token;

        /// <summary>
        /// Read again on every send, so changing it redirects all later calls. SendAsync trims
        /// trailing slashes before appending the route, so a base with or without a final "/" gives
        /// the same URL.
        /// </summary>
        public string BaseUrl { get; set; }

        /// <summary>
        /// This one settings object serializes request bodies, deserializes success results and
        /// parses error bodies. Changing it affects every later call. Wire names and enum-as-string
        /// handling come from the attributes on the contract classes, not from these settings.
        /// </summary>
        public Newtonsoft.Json.JsonSerializerSettings JsonSerializerSettings { get; } = new Newtonsoft.Json.JsonSerializerSettings();

        /// <summary>
        /// Stores the arguments without checking them. A null token func or null BaseUrl only fails
        /// when the first request is built in SendAsync.
        /// </summary>
        public ApiClient(string baseUrl, HttpClient httpClient, System.Func<Task<string>> token)
        {
            BaseUrl = baseUrl;
            _httpClient = httpClient;
            _token = token;
        }

        /// <summary>
        /// Every endpoint has a pair of overloads: the short one passes CancellationToken.None to
        /// the full one, and only the full one builds the request.
        /// </summary>
        public Task<Crew> CrewCurrent_GetAsync() => CrewCurrent_GetAsync(CancellationToken.None);
        public Task<Crew> CrewCurrent_GetAsync(CancellationToken cancellationToken)
            => SendAsync<Crew>(HttpMethod.Get, "api/mobile/crew", null, cancellationToken);

        public Task<ICollection<CrewSchedule>> CrewCurrent_GetHistoricalSchedulesAsync(System.DateTime? dateFilter) => CrewCurrent_GetHistoricalSchedulesAsync(dateFilter, CancellationToken.None);
        /// <summary>
        /// A null dateFilter is dropped by Query, so the request then goes to the bare route with
        /// no "?".
        /// </summary>
        public Task<ICollection<CrewSchedule>> CrewCurrent_GetHistoricalSchedulesAsync(System.DateTime? dateFilter, CancellationToken cancellationToken)
            => SendAsync<ICollection<CrewSchedule>>(HttpMethod.Get, "api/mobile/crew/schedules" + Query(("dateFilter", dateFilter)), null, cancellationToken);

        public Task<ICollection<CrewSchedule>> CrewCurrent_GetAccessStatusAsync(string deviceId) => CrewCurrent_GetAccessStatusAsync(deviceId, CancellationToken.None);
        public Task<ICollection<CrewSchedule>> CrewCurrent_GetAccessStatusAsync(string deviceId, CancellationToken cancellationToken)
            => SendAsync<ICollection<CrewSchedule>>(HttpMethod.Get, "api/mobile/crew/access-status" + Query(("deviceId", deviceId)), null, cancellationToken);

        public Task<byte[]> CrewCurrent_GetTimesheetSignOffDocumentAsync(System.DateTime start, System.DateTime end) => CrewCurrent_GetTimesheetSignOffDocumentAsync(start, end, CancellationToken.None);
        /// <summary>
        /// Both dates are non-nullable, so the query always carries start and end, each in Query's
        /// "s" format. The byte[] result type makes SendAsync ask for octet-stream and return the
        /// raw body.
        /// </summary>
        public Task<byte[]> CrewCurrent_GetTimesheetSignOffDocumentAsync(System.DateTime start, System.DateTime end, CancellationToken cancellationToken)
            => SendAsync<byte[]>(HttpMethod.Get, "api/mobile/crew/timesheet-signoff-document" + Query(("start", start), ("end", end)), null, cancellationToken);

        public Task<ICollection<WorkHistory>> History_GetWorkHistoryAsync(int id, System.DateTime? dateFilter) => History_GetWorkHistoryAsync(id, dateFilter, CancellationToken.None);
        /// <summary>
        /// The int id goes straight into the path. Only string path values, such as viewId and
        /// documentId below, pass through EscapeDataString.
        /// </summary>
        public Task<ICollection<WorkHistory>> History_GetWorkHistoryAsync(int id, System.DateTime? dateFilter, CancellationToken cancellationToken)
            => SendAsync<ICollection<WorkHistory>>(HttpMethod.Get, $"api/mobile/history/{id}/work-histories" + Query(("dateFilter", dateFilter)), null, cancellationToken);

        public Task<TimeEntry> History_GetTimeEntryAsync(int id, System.DateTime? dateFilter) => History_GetTimeEntryAsync(id, dateFilter, CancellationToken.None);
        public Task<TimeEntry> History_GetTimeEntryAsync(int id, System.DateTime? dateFilter, CancellationToken cancellationToken)
            => SendAsync<TimeEntry>(HttpMethod.Get, $"api/mobile/history/{id}/time-entry" + Query(("dateFilter", dateFilter)), null, cancellationToken);

        public Task<ICollection<TimesheetSignOff>> History_GetTimesheetSignOffV2sAsync(int id, System.DateTime? dateFilter) => History_GetTimesheetSignOffV2sAsync(id, dateFilter, CancellationToken.None);
        public Task<ICollection<TimesheetSignOff>> History_GetTimesheetSignOffV2sAsync(int id, System.DateTime? dateFilter, CancellationToken cancellationToken)
            => SendAsync<ICollection<TimesheetSignOff>>(HttpMethod.Get, $"api/mobile/history/{id}/timesheet-signoffs" + Query(("dateFilter", dateFilter)), null, cancellationToken);

        public Task<ICollection<DatedRegime>> PlacesOfWork_GetHistoricalRegimesAsync(int id, System.DateTime? dateFilter) => PlacesOfWork_GetHistoricalRegimesAsync(id, dateFilter, CancellationToken.None);
        public Task<ICollection<DatedRegime>> PlacesOfWork_GetHistoricalRegimesAsync(int id, System.DateTime? dateFilter, CancellationToken cancellationToken)
            => SendAsync<ICollection<DatedRegime>>(HttpMethod.Get, $"api/mobile/places-of-work/{id}/regimes" + Query(("dateFilter", dateFilter)), null, cancellationToken);

        public Task<ICollection<Rank>> PlacesOfWork_GetRanksAsync(int id) => PlacesOfWork_GetRanksAsync(id, CancellationToken.None);
        public Task<ICollection<Rank>> PlacesOfWork_GetRanksAsync(int id, CancellationToken cancellationToken)
            => SendAsync<ICollection<Rank>>(HttpMethod.Get, $"api/mobile/places-of-work/{id}/ranks", null, cancellationToken);

        public Task<ReportRenderResponse> Reports_CreateRenderRequestAsync(ReportRenderRequest body) => Reports_CreateRenderRequestAsync(body, CancellationToken.None);
        public Task<ReportRenderResponse> Reports_CreateRenderRequestAsync(ReportRenderRequest body, CancellationToken cancellationToken)
            => SendAsync<ReportRenderResponse>(HttpMethod.Post, "api/mobile/reports/render", body, cancellationToken);

        public Task<bool> Reports_GetRenderProgressAsync(string viewId) => Reports_GetRenderProgressAsync(viewId, CancellationToken.None);
        /// <summary>
        /// Escaping keeps a "/" or "?" inside viewId within one path segment. A null viewId makes
        /// EscapeDataString throw ArgumentNullException before any request is made. An empty
        /// success body yields default(bool), which is false.
        /// </summary>
        public Task<bool> Reports_GetRenderProgressAsync(string viewId, CancellationToken cancellationToken)
            => SendAsync<bool>(HttpMethod.Get, $"api/mobile/reports/render/{System.Uri.EscapeDataString(viewId)}/progress", null, cancellationToken);

        public Task<byte[]> Reports_ExportToPdfAsync(string documentId) => Reports_ExportToPdfAsync(documentId, CancellationToken.None);
        /// <summary>
        /// The document bytes come back exactly as received, because SendAsync bypasses JSON for
        /// byte[].
        /// </summary>
        public Task<byte[]> Reports_ExportToPdfAsync(string documentId, CancellationToken cancellationToken)
            => SendAsync<byte[]>(HttpMethod.Get, $"api/mobile/reports/{System.Uri.EscapeDataString(documentId)}/pdf", null, cancellationToken);

        public Task<string> Versioning_GetApiVersionAsync() => Versioning_GetApiVersionAsync(CancellationToken.None);
        /// <summary>
        /// The result is JSON-deserialized, so the body must be a JSON string literal. A blank body
        /// gives null.
        /// </summary>
        public Task<string> Versioning_GetApiVersionAsync(CancellationToken cancellationToken)
            => SendAsync<string>(HttpMethod.Get, "api/mobile/versioning/api", null, cancellationToken);

        public Task<AppVersionInfo> Versioning_GetAppVersionAsync() => Versioning_GetAppVersionAsync(CancellationToken.None);
        public Task<AppVersionInfo> Versioning_GetAppVersionAsync(CancellationToken cancellationToken)
            => SendAsync<AppVersionInfo>(HttpMethod.Get, "api/mobile/versioning/app", null, cancellationToken);

        public Task Versioning_UpdateAppVersionAsync(AppVersionInfo body) => Versioning_UpdateAppVersionAsync(body, CancellationToken.None);
        /// <summary>
        /// SendAsync&lt;object&gt; is used for calls with no result. Any body is deserialized into
        /// an untyped object and then dropped, and only the status decides success.
        /// </summary>
        public Task Versioning_UpdateAppVersionAsync(AppVersionInfo body, CancellationToken cancellationToken)
            => SendAsync<object>(HttpMethod.Put, "api/mobile/versioning/app", body, cancellationToken);

        public Task WorkHistory_OnboardAsync(bool? skipHourRecordValidation, OnboardingAction body) => WorkHistory_OnboardAsync(skipHourRecordValidation, body, CancellationToken.None);
        /// <summary>
        /// When skipHourRecordValidation is null the parameter is left out. Otherwise Query writes
        /// it as lowercase "true" or "false".
        /// </summary>
        public Task WorkHistory_OnboardAsync(bool? skipHourRecordValidation, OnboardingAction body, CancellationToken cancellationToken)
            => SendAsync<object>(HttpMethod.Post, "api/mobile/work-history/onboard" + Query(("skipHourRecordValidation", skipHourRecordValidation)), body, cancellationToken);

        public Task WorkHistory_OffboardAsync(bool? skipHourRecordValidation, OffboardingAction body) => WorkHistory_OffboardAsync(skipHourRecordValidation, body, CancellationToken.None);
        public Task WorkHistory_OffboardAsync(bool? skipHourRecordValidation, OffboardingAction body, CancellationToken cancellationToken)
            => SendAsync<object>(HttpMethod.Put, "api/mobile/work-history/offboard" + Query(("skipHourRecordValidation", skipHourRecordValidation)), body, cancellationToken);

        public Task WorkHistory_DepartAsync(bool? skipHourRecordValidation, DepartureAction body) => WorkHistory_DepartAsync(skipHourRecordValidation, body, CancellationToken.None);
        public Task WorkHistory_DepartAsync(bool? skipHourRecordValidation, DepartureAction body, CancellationToken cancellationToken)
            => SendAsync<object>(HttpMethod.Post, "api/mobile/work-history/depart" + Query(("skipHourRecordValidation", skipHourRecordValidation)), body, cancellationToken);

        public Task<StructureModel> WorkspacesCurrent_GetStructureModelAsync() => WorkspacesCurrent_GetStructureModelAsync(CancellationToken.None);
        public Task<StructureModel> WorkspacesCurrent_GetStructureModelAsync(CancellationToken cancellationToken)
            => SendAsync<StructureModel>(HttpMethod.Get, "api/mobile/workspace/structure-model", null, cancellationToken);

        public Task<ICollection<Hub>> WorkspacesCurrent_GetAllHubsAsync() => WorkspacesCurrent_GetAllHubsAsync(CancellationToken.None);
        public Task<ICollection<Hub>> WorkspacesCurrent_GetAllHubsAsync(CancellationToken cancellationToken)
            => SendAsync<ICollection<Hub>>(HttpMethod.Get, "api/mobile/workspace/hubs", null, cancellationToken);

        public Task<ICollection<Vessel>> WorkspacesCurrent_GetAllVesselsAsync() => WorkspacesCurrent_GetAllVesselsAsync(CancellationToken.None);
        public Task<ICollection<Vessel>> WorkspacesCurrent_GetAllVesselsAsync(CancellationToken cancellationToken)
            => SendAsync<ICollection<Vessel>>(HttpMethod.Get, "api/mobile/workspace/vessels", null, cancellationToken);

        public Task<IDictionary<string, bool>> WorkspacesCurrent_GetCurrentSettingsAsync(string filterBy) => WorkspacesCurrent_GetCurrentSettingsAsync(filterBy, CancellationToken.None);
        /// <summary>
        /// A null filterBy omits the parameter. The JSON object in the response becomes a
        /// dictionary keyed by its property names.
        /// </summary>
        public Task<IDictionary<string, bool>> WorkspacesCurrent_GetCurrentSettingsAsync(string filterBy, CancellationToken cancellationToken)
            => SendAsync<IDictionary<string, bool>>(HttpMethod.Get, "api/mobile/workspace/settings" + Query(("filterBy", filterBy)), null, cancellationToken);

        /// <summary>
        /// Builds the query string. Null values are dropped, and each remaining value is escaped
        /// (the name is not). A DateTime uses the invariant "s" pattern, with no offset or
        /// fractional seconds, so its Kind is not sent and its colons escape to %3A. A bool is
        /// spelled out because Convert.ToString would give "True". Everything else goes through
        /// Convert.ToString with the invariant culture. Example: Query(("skipHourRecordValidation",
        /// true), ("x", null)) gives "?skipHourRecordValidation=true".
        /// </summary>
        private static string Query(params (string Name, object Value)[] parameters)
        {
            var parts = parameters.Where(p => p.Value != null).Select(p => p.Name + "=" + System.Uri.EscapeDataString(
                p.Value is System.DateTime date ? date.ToString("s", System.Globalization.CultureInfo.InvariantCulture)
                : p.Value is bool flag ? (flag ? "true" : "false")
                : System.Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))).ToList();
            // With no surviving parameters the result is "", so routes get no dangling "?".
            return parts.Count == 0 ? "" : "?" + string.Join("&", parts);
        }

        private async Task<T> SendAsync<T>(HttpMethod method, string route, object body, CancellationToken cancellationToken)
        {
            // RelativeOrAbsolute lets a relative BaseUrl through. The request URI is then relative
            // and is left for the HttpClient's BaseAddress to resolve. The using disposes the
            // request, and with it any body content, after the response is handled.
            using (var request = new HttpRequestMessage(method, new System.Uri(BaseUrl.TrimEnd('/') + "/" + route, System.UriKind.RelativeOrAbsolute)))
            {
                // The token is awaited first. If the func throws, no request is sent and the
                // exception reaches the caller unchanged.
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", await _token().ConfigureAwait(false));
                // The Accept type follows T: octet-stream for byte[] results, JSON for everything
                // else.
                request.Headers.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse(typeof(T) == typeof(byte[]) ? "application/octet-stream" : "application/json"));
                // GET calls pass a null body, so they carry no content. Only the POST and PUT
                // calls with a body object get JSON content.
                if (body != null)
                {
                    request.Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body, JsonSerializerSettings), System.Text.Encoding.UTF8, "application/json");
                }

                // ResponseHeadersRead returns as soon as the headers arrive, and the body is read
                // below while the response is still open. Disposing the response afterwards
                // releases the connection.
                using (var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    var status = (int)response.StatusCode;
                    // Any 2xx counts as success, including 204 with no body.
                    if (status >= 200 && status < 300)
                    {
                        // The byte[] check comes before the JSON read, so binary bodies are never
                        // parsed as text.
                        if (typeof(T) == typeof(byte[]))
                        {
                            return (T)(object)await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        }
                        var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // A blank body gives default(T): null for reference types and false for
                        // bool. A non-blank body that fails to parse, for example an unknown enum
                        // name, throws the Newtonsoft exception to the caller.
                        return string.IsNullOrWhiteSpace(json) ? default : Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, JsonSerializerSettings);
                    }

                    // The error body is kept as text so that the exception can carry it whether or
                    // not it parses.
                    var responseText = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    ErrorResponse error = null;
                    try
                    {
                        // A body that is not JSON throws JsonException, which is ignored so the
                        // plain ApiException below is thrown instead. An empty string deserializes
                        // to null.
                        error = Newtonsoft.Json.JsonConvert.DeserializeObject<ErrorResponse>(responseText ?? "", JsonSerializerSettings);
                    }
                    catch (Newtonsoft.Json.JsonException)
                    {
                    }

                    // Any JSON object, even "{}" or an unrelated shape, deserializes into an
                    // ErrorResponse with both fields null. Requiring at least one field keeps
                    // those cases on the plain ApiException path.
                    if (error != null && (error.ErrorCode != null || error.ErrorMessage != null))
                    {
                        // The typed exception carries the parsed ErrorResponse in Result, next to
                        // the status and the full body text.
                        throw new ApiException<ErrorResponse>("The HTTP status code of the response was not expected (" + status + ").", status, responseText, error, null);
                    }
                    // Reached for non-JSON bodies, null content and JSON without either error
                    // field.
                    throw new ApiException("The HTTP status code of the response was not expected (" + status + ").", status, responseText, null);
                }
            }
        }
    }
}
