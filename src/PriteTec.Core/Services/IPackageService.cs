/*
 * Exposes app, device and environment details, the service URLs and the timesheets path. It also
 * checks asynchronously against the latest available version.
 */
using PriteTec.Core.Models.Enums;
using System.Threading.Tasks;

namespace PriteTec.Core.Services;

public interface IPackageService
{
    string AppName { get; }
    string AppVersion { get; }
    int AppCode { get; }
    /// <summary>
    /// The device id depends on the login passed in.
    /// </summary>
    string GetDeviceId(string login);
    string DeviceModelName { get; }
    string DeviceModelNo { get; }
    string NetworkProvider { get; }
    string DeviceOSVersion { get; }
    string PriteTecAuthUrl { get; }
    string PriteTecApiUrl { get; }
    string PriteTecAdminUrl { get; }
    string AblyAuthUrl { get; }
    string TimesheetsPath { get; }
    AppEnvironment AppEnvironment { get; }
    Task<bool> IsUsingLatestVersion();
    Task<string> GetLatestAvailableVersion();
}
