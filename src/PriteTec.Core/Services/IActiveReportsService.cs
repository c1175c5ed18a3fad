/*
 * Report contract for timesheets: RenderReport yields a string, and the download methods return
 * raw bytes.
 */
using System.Threading.Tasks;
using PriteTec.Core.Models.DataModels;

namespace PriteTec.Core.Services
{
    public interface IActiveReportsService
    {
        Task<string> RenderReport(Timesheet timesheet);
        Task<byte[]> DownloadReport(string documentId);
        Task<byte[]> DownloadTimesheetSignOffReport(Timesheet timesheet);
        /// <summary>
        /// canOverwrite decides whether an existing file of that name may be replaced.
        /// </summary>
        Task<string> SaveReport(byte[] fileData, string fileName, bool canOverwrite);
        /// <summary>
        /// Compares a file's age against a limit given in minutes.
        /// </summary>
        bool CanUseCachedFile(string fileName, int cacheMinutes);
    }
}
