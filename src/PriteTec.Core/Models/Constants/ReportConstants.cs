/*
 * Groups fixed values for report files, API dates and cache and timeout limits.
 */
namespace PriteTec.Core.Models.Constants
{
    public static class ReportConstants
    {
        #region Constants

        public const string ReportFileExtension = "pdf";
        /// <summary>
        /// Capital MM is the month; lowercase mm would give minutes.
        /// </summary>
        public const string APIDateFormat = "yyyy-MM-dd";
        public const int MaxTimeoutLength = 30;
        public const int FullySignedTimesheetCacheMinutes = 20;
        public const int OfflineTimesheetCacheMinutes = 50000;

        #endregion Constants
    }
}
