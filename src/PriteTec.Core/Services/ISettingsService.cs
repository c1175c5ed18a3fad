/*
 * App settings: the hour interval, the logging mode, app info and package status.
 */
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;

namespace PriteTec.Core.Services;

public interface ISettingsService
{
    int HourInterval { get; set; }
    int HourIntervalInMinutes { get; }
    string LoggingMode { get; set; }
    /// <summary>
    /// AppCode is nullable, and SetAppPackageStatus also takes a nullable code.
    /// </summary>
    int? AppCode { get; }
    AppInfo AppInfo { get; set; }
    AppPackageStatus AppPackageStatus { get; set; }
    void SetAppPackageStatus(int? newAppCode);
}
