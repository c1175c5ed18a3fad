/*
 * Sends every mobile API call through ProcessRequest. ProcessRequest stores the latest token and,
 * on first use, builds the generated API client against the given base URI on one shared
 * HttpClient. The API client reads the token through a delegate over _token, so later calls change
 * the token it sends without rebuilding the client. GetCurrentCrew clears the cached client, so
 * the client is rebuilt with that call's URI. Every other call reuses the existing client and
 * ignores its own URI.
 */
using PriteTec.Api.Mobile.Client;
using PriteTec.Api.Mobile.Client.Contracts;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace PriteTec.Core.Clients
{
    public class MobileApiClient : IMobileApiClient
    {
        /// <summary>
        /// One HttpClient for the life of this object, shared by every API client built from it.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient();

        /// <summary>
        /// Null until the first request, and again after each GetCurrentCrew call clears it.
        /// </summary>
        private IApiClient _apiClient;

        /// <summary>
        /// Read by the token delegate whenever the API client asks for a token, so the value from
        /// the most recent ProcessRequest is the one sent.
        /// </summary>
        private string _token;

        public async Task<Crew> GetCurrentCrew(Uri uri, string token)
        {
            // Clearing the client forces ProcessRequest to rebuild it against this call's uri.
            _apiClient = null;

            return await ProcessRequest(() => _apiClient.CrewCurrent_GetAsync(), uri, token);
        }

        public async Task<ICollection<CrewSchedule>> GetCrewSchedules(Uri uri, string token)
        {
            return await ProcessRequest(() => _apiClient.CrewCurrent_GetHistoricalSchedulesAsync(null), uri, token);
        }

        public async Task<byte[]> DownloadTimesheetSignOffReport(DateTime startedDate, DateTime endDate, Uri uri, string token)
        {
            return await ProcessRequest(() => _apiClient.CrewCurrent_GetTimesheetSignOffDocumentAsync(startedDate, endDate), uri, token);
        }

        public async Task<TimeEntry> GetTimeEntry(int id, DateTime from, Uri uri, string token)
        {
            return await ProcessRequest(() => _apiClient.History_GetTimeEntryAsync(id, from), uri, token);
        }

        public async Task<ICollection<TimesheetSignOff>> GetTimesheetSignOffs(int id, DateTime from, Uri uri, string token)
        {
            return await ProcessRequest(() => _apiClient.History_GetTimesheetSignOffV2sAsync(id, from), uri, token);
        }

        public async Task<ICollection<DatedRegime>> GetRegimes(int placeOfWorkId, Uri uri, string token)
        {
            return await ProcessRequest(() => _apiClient.PlacesOfWork_GetHistoricalRegimesAsync(placeOfWorkId, null), uri, token);
        }

        public async Task<ICollection<Rank>> GetRanks(int placeOfWorkId, Uri uri, string token)
        {
            return await ProcessRequest(() => _apiClient.PlacesOfWork_GetRanksAsync(placeOfWorkId), uri, token);
        }

        public async Task<ReportRenderResponse> RenderReport(ReportRenderRequest request, Uri uri, string token)
        {
            return await ProcessRequest(() => _apiClient.Reports_CreateRenderRequestAsync(request), uri, token);
        }

        public async Task<bool> GetReportRenderProgress(string viewId, Uri uri, string token)
        {
            return await ProcessRequest(() => _apiClient.Reports_GetRenderProgressAsync(viewId), uri, token);
        }

        public async Task<byte[]> DownloadReport(string documentId, Uri uri, string token)
        {
            return await ProcessRequest(() => _apiClient.Reports_ExportToPdfAsync(documentId), uri, token);
        }

        public async Task<AppVersionInfo> GetAppVersionInfo(Uri uri, string token)
        {
            return await ProcessRequest(() => _apiClient.Versioning_GetAppVersionAsync(), uri, token);
        }

        public async Task PutOffboard(DateTime from, bool skipHourRecordValidation, Uri uri, string token)
        {
            await ProcessRequest(() => _apiClient.WorkHistory_OffboardAsync(skipHourRecordValidation, new OffboardingAction
            {
                Date = from
            }), uri, token);
        }

        public async Task PostOnboard(DateTime from, int placeOfWorkId, int rankId, bool watchkeeper, bool skipHourRecordValidation, Uri uri, string token)
        {
            await ProcessRequest(() => _apiClient.WorkHistory_OnboardAsync(skipHourRecordValidation, new OnboardingAction
            {
                Date = from,
                PlaceOfWorkId = placeOfWorkId,
                RankId = rankId,
                Watchkeeper = watchkeeper
            }), uri, token);
        }

        public async Task PostDepart(DateTime from, DepartureWorkHistoryState state, bool skipHourRecordValidation, Uri uri, string token)
        {
            await ProcessRequest(() => _apiClient.WorkHistory_DepartAsync(skipHourRecordValidation, new DepartureAction
            {
                Date = from,
                State = state
            }), uri, token);
        }

        public async Task<ICollection<Vessel>> GetVessels(Uri uri, string token)
        {
            return await ProcessRequest(() => _apiClient.WorkspacesCurrent_GetAllVesselsAsync(), uri, token);
        }

        private async Task<T> ProcessRequest<T>(Func<Task<T>> request, Uri uri, string token)
        {
            // Assigned before the client is built or reused, so the delegate hands this call's
            // token to the request.
            _token = token;
            if (_apiClient is null)
            {
                // The uri is used only here, so a call's uri matters only when no client exists
                // yet.
                _apiClient = ClientFactory.CreateApiClient(uri.AbsoluteUri, _httpClient, () => Task.FromResult(_token));
            }

            return await request();
        }

        /// <summary>
        /// Same steps as the generic overload, for endpoints that return no result.
        /// </summary>
        private async Task ProcessRequest(Func<Task> request, Uri uri, string token)
        {
            _token = token;
            if (_apiClient is null)
            {
                _apiClient = ClientFactory.CreateApiClient(uri.AbsoluteUri, _httpClient, () => Task.FromResult(_token));
            }

            await request();
        }
    }
}
