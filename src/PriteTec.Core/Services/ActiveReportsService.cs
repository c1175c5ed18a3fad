/*
 * Produces timesheet reports through the mobile API client and keeps local copies as files under
 * the package's timesheets path. RenderReport asks the server to render a report, then polls
 * render progress about once a second until completion. It returns the document id that
 * DownloadReport then fetches as bytes, while SaveReport and CanUseCachedFile manage the local
 * copy. Every API call first fetches a bearer token from the identity service and targets the URI
 * parsed once in the constructor. Report end dates pass through GetTimesheetEndDate, which caps
 * them at today.
 */
using PriteTec.Api.Mobile.Client;
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Core.Models.DataModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using PriteTec.Core.Clients;
using PriteTec.Core.Models.Constants;

namespace PriteTec.Core.Services
{
    public class ActiveReportsService : IActiveReportsService
    {
        private readonly IPackageService _packageService;
        private readonly ISeafarerService _seafarerService;
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly IIdentityService _identityService;
        private readonly IFileService _fileService;
        private readonly IMobileApiClient _mobileApiClient;
        private readonly Uri _priteTecApiUri;

        public ActiveReportsService(IPackageService packageService, ISeafarerService seafarerService,
            IFileService fileService, IDateTimeProviderService dateTimeProviderService,
            IMobileApiClient mobileApiClient, IIdentityService identityService)
        {
            _packageService = packageService;
            _seafarerService = seafarerService;
            _fileService = fileService;
            _dateTimeProviderService = dateTimeProviderService;
            _mobileApiClient = mobileApiClient;
            _identityService = identityService;
            // Parsing the URL here means an invalid PriteTecApiUrl makes the Uri constructor throw
            // when the service is built, not at the first API call.
            _priteTecApiUri = new Uri(packageService.PriteTecApiUrl);
        }

        public async Task<string> RenderReport(Timesheet timesheet)
        {
            var token = await _identityService.GetBearerToken();
            var renderResponse =
                await _mobileApiClient.RenderReport(BuildRenderReportRequest(timesheet), _priteTecApiUri, token);
            // The document id comes from the initial render response, while progress is tracked
            // through the separate view id.
            var documentId = renderResponse.DocumentId;

            var isRenderComplete = false;
            var timeoutCount = 0;
            while (!isRenderComplete)
            {
                // Each pass waits about one second and then runs the progress call. Unwrap makes
                // the outer await wait for the inner async lambda itself, so isRenderComplete is
                // already set when the checks below run.
                await Task.Delay(1000).ContinueWith(async x =>
                {
                    isRenderComplete = await _mobileApiClient.GetReportRenderProgress(renderResponse.ViewId,
                        _priteTecApiUri, token);
                }).Unwrap();
                // After poll number k the counter still holds k-1, so at most MaxTimeoutLength + 1
                // polls run before a TimeoutException goes to the caller.
                if (timeoutCount >= ReportConstants.MaxTimeoutLength)
                {
                    throw new TimeoutException();
                }

                timeoutCount++;
            }

            return documentId;
        }

        public async Task<byte[]> DownloadReport(string documentId)
        {
            var token = await _identityService.GetBearerToken();
            return await _mobileApiClient.DownloadReport(documentId, _priteTecApiUri, token);
        }

        public async Task<byte[]> DownloadTimesheetSignOffReport(Timesheet timesheet)
        {
            var token = await _identityService.GetBearerToken();
            return await _mobileApiClient.DownloadTimesheetSignOffReport(timesheet.StartDate,
                GetTimesheetEndDate(timesheet),
                _priteTecApiUri, token);
        }

        private ReportRenderRequest BuildRenderReportRequest(Timesheet timesheet)
        {
            var seafarer = _seafarerService.GetSeafarer();

            // Each field is a one-element list, and with no current seafarer the workspace and
            // seafarer entries are null. Both dates are formatted with
            // ReportConstants.APIDateFormat.
            return new ReportRenderRequest()
            {
                WorkspaceId = new List<string> { seafarer?.WorkspaceId.ToString() },
                SeafarerIds = new List<string> { seafarer?.CrewId.ToString() },
                StartDate = new List<string> { timesheet.StartDate.ToString(ReportConstants.APIDateFormat) },
                EndDate = new List<string> { GetTimesheetEndDate(timesheet).ToString(ReportConstants.APIDateFormat) }
            };
        }

        /// <summary>
        /// Caps the end date at today: a timesheet ending in the future reports up to DateNow,
        /// while one that has already ended keeps its own end date.
        /// </summary>
        public DateTime GetTimesheetEndDate(Timesheet timesheet)
        {
            var endDate = timesheet.EndDate;
            if (_dateTimeProviderService.DateNow < endDate)
            {
                endDate = _dateTimeProviderService.DateNow;
            }

            return endDate;
        }

        public async Task<string> SaveReport(byte[] fileData, string fileName, bool canOverwrite)
        {
            var reportPath = Path.Combine(_packageService.TimesheetsPath, fileName);
            // Null data writes nothing, yet the path is still returned even though no file may
            // exist there.
            if (fileData != null)
            {
                if (_fileService.FileExists(reportPath))
                {
                    // When a file already exists and overwriting is not allowed, the old file is
                    // kept and its path returned, so callers get the earlier copy.
                    if (!canOverwrite)
                    {
                        return reportPath;
                    }

                    // An overwrite deletes the old file before the new bytes are saved.
                    _fileService.RemoveReport(_packageService.TimesheetsPath, reportPath);
                }

                await _fileService.SaveFile(reportPath, fileData);
            }

            return reportPath;
        }

        public bool CanUseCachedFile(string fileName, int cacheMinutes)
        {
            var reportPath = Path.Combine(_packageService.TimesheetsPath, fileName);
            //check if file exists
            if (!_fileService.FileExists(reportPath))
            {
                return false;
            }

            //check if file has expired
            var createdOnUtc = _fileService.GetFileCreatedOnUtc(reportPath);
            // The file counts as fresh when it was created within the last cacheMinutes in UTC.
            // With 30 minutes, a file created 20 minutes ago passes and one created 40 minutes ago
            // does not.
            return createdOnUtc >= _dateTimeProviderService.UtcNow.AddMinutes(-cacheMinutes);
        }
    }
}
