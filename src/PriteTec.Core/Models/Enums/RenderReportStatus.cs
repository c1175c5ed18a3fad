/*
 * None is the default; members take implicit values by position.
 */
namespace PriteTec.Core.Models.Enums
{
    public enum RenderReportStatus
    {
        None,
        Requested,
        RenderReport,
        DownloadReport,
        Done,
        Error,
        Timeout,
        NoOfflineVersion
    }
}
