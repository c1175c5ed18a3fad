/*
 * Declares the mobile API calls, each ending with the service Uri and an access token string, so
 * both travel with every request. Reads return contract types or collections, and the two download
 * calls return raw bytes. The three vessel movement calls return a bare Task, so their only
 * outcome besides completing is a faulted Task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PriteTec.Api.Mobile.Client.Contracts;

namespace PriteTec.Core.Clients
{
    public interface IMobileApiClient
    {
        #region Methods

        Task<Crew> GetCurrentCrew(Uri uri, string token);

        Task<ICollection<CrewSchedule>> GetCrewSchedules(Uri uri, string token);

        Task<byte[]> DownloadTimesheetSignOffReport(DateTime startedDate, DateTime endDate, Uri uri, string token);

        Task<TimeEntry> GetTimeEntry(int id, DateTime from, Uri uri, string token);

        Task<ICollection<TimesheetSignOff>> GetTimesheetSignOffs(int id, DateTime from, Uri uri, string token);

        Task<ICollection<DatedRegime>> GetRegimes(int placeOfWorkId, Uri uri, string token);

        Task<ICollection<Rank>> GetRanks(int placeOfWorkId, Uri uri, string token);

        Task<ReportRenderResponse> RenderReport(ReportRenderRequest renderRequest, Uri uri, string token);

        /// <summary>
        /// GetReportRenderProgress takes a view id and DownloadReport takes a document id, both
        /// strings, so callers have to keep those ids between calls.
        /// </summary>
        Task<bool> GetReportRenderProgress(string viewId, Uri uri, string token);

        Task<byte[]> DownloadReport(string documentId, Uri uri, string token);

        Task<AppVersionInfo> GetAppVersionInfo(Uri uri, string token);

        /// <summary>
        /// PutOffboard, PostOnboard and PostDepart each carry a skipHourRecordValidation flag along
        /// with the start date.
        /// </summary>
        Task PutOffboard(DateTime from, bool skipHourRecordValidation, Uri uri, string token);

        Task PostOnboard(DateTime from, int placeOfWorkId, int rankId, bool watchkeeper, bool skipHourRecordValidation, Uri uri, string token);

        Task PostDepart(DateTime from, DepartureWorkHistoryState state, bool skipHourRecordValidation, Uri uri, string token);

        Task<ICollection<Vessel>> GetVessels(Uri uri, string token);

        #endregion Methods
    }
}
