/*
 * Provides app settings (report folder, hour interval, logging mode, app info and package status),
 * each stored as a string in an app-data key-value repository. Hour interval, logging mode and app
 * info are cached in fields after the first read and fall back to defaults when nothing usable is
 * stored. Package status is read from the repository on every access. SetAppPackageStatus compares
 * a new app code with the code in the stored AppInfo, classifies the install and stores the result
 * under the package-status key.
 */
using System;
using Newtonsoft.Json;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Repositories;
using PriteTec.Core.Repositories.DataObjects;

namespace PriteTec.Core.Services
{
    public class SettingsService : ISettingsService
    {
        private readonly IRepository<AppDataDataObject> _appDataRepository;
        private int _hourInterval;
        private string _loggingMode;
        private AppInfo _appInfo;

        public string ReportsPath =>
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        public SettingsService(IRepository<AppDataDataObject> appDataRepository)
        {
            _appDataRepository = appDataRepository;
        }

        public int HourInterval
        {
            get
            {
                // A cached value of zero or less counts as not loaded, so the repository is read
                // again; a missing or unparsable value yields 2.
                if (_hourInterval <= 0)
                {
                    var dataObject = _appDataRepository.Get(AppDataDataObject.HourIntervalKey);
                    _hourInterval = int.TryParse(dataObject?.Value, out var interval) ? interval : 2;
                }

                return _hourInterval;
            }

            set
            {
                _hourInterval = value;
                _appDataRepository.InsertOrUpdate(new AppDataDataObject{Key = AppDataDataObject.HourIntervalKey, Value = value.ToString()});
            }
        }

        /// <summary>
        /// Integer division: with the default interval of 2 the result is half of MinutesInAnHour,
        /// rounded down.
        /// </summary>
        public int HourIntervalInMinutes => DateTimeProviderService.MinutesInAnHour / HourInterval;

        public string LoggingMode
        {
            get
            {
                if (string.IsNullOrEmpty(_loggingMode))
                {
                    var dataObject = _appDataRepository.Get(AppDataDataObject.LoggingModeKey);

                    // Assigning through the setter also persists the default. Anything other than
                    // exactly "Manual", including a missing record, becomes "Auto" and is written
                    // back.
                    LoggingMode = dataObject?.Value == "Manual" ? "Manual" : "Auto";
                }

                return _loggingMode;
            }

            set
            {
                _loggingMode = value;
                _appDataRepository.InsertOrUpdate(new AppDataDataObject { Key = AppDataDataObject.LoggingModeKey, Value = value });
            }
        }

        public int? AppCode => AppInfo?.AppCode;

        public AppInfo AppInfo
        {
            get
            {
                if (null == _appInfo)
                {
                    var dataObject = _appDataRepository.Get(AppDataDataObject.AppInfoKey);
                    // Without a stored record the cache stays null and the read repeats on every
                    // access until info is saved.
                    _appInfo = null != dataObject?.Value ? JsonConvert.DeserializeObject<AppInfo>(dataObject.Value) : null;
                }

                return _appInfo;
            }
            
            set
            {
                // The cache is cleared rather than set, so the next get deserializes what was just
                // stored.
                _appInfo = null;

                _appDataRepository.InsertOrUpdate(new AppDataDataObject
                    { Key = AppDataDataObject.AppInfoKey, Value = JsonConvert.SerializeObject(value) });
            }
        }

        public AppPackageStatus AppPackageStatus
        {
            get
            {
                var dataObject = _appDataRepository.Get(AppDataDataObject.AppPackageStatusKey);

                // The name is matched case-insensitively; a missing or unrecognised value gives
                // NewCleanInstallation.
                return Enum.TryParse(typeof(AppPackageStatus), dataObject?.Value, true, out object result) 
                    ? (AppPackageStatus)result 
                    : AppPackageStatus.NewCleanInstallation;
            }

            set
            {
                _appDataRepository.InsertOrUpdate(new AppDataDataObject
                    { Key = AppDataDataObject.AppPackageStatusKey, Value = value.ToString() });
            }
        }

        public void SetAppPackageStatus(int? newAppCode)
        {
            AppPackageStatus newPackageStatus;

            // The checks run in order. A null or negative code gives None before AppInfo is
            // consulted. No stored AppInfo gives NewCleanInstallation. A stored AppInfo with a
            // null AppCode counts as newer. Stored 5 with new 7 gives NewerVersionInstalled,
            // stored 7 with new 5 gives OlderVersionInstalled, and equal codes give
            // SameVersionAsInstalled.
            if (newAppCode == null || newAppCode < 0)
            {
                newPackageStatus = AppPackageStatus.None;
            }
            else if (AppInfo == null)
            {
                newPackageStatus = AppPackageStatus.NewCleanInstallation;
            }
            else if (AppCode == null || AppCode < newAppCode)
            {
                newPackageStatus = AppPackageStatus.NewerVersionInstalled;
            }
            else if (AppCode > newAppCode)
            {
                newPackageStatus = AppPackageStatus.OlderVersionInstalled;
            }
            else
            {
                newPackageStatus = AppPackageStatus.SameVersionAsInstalled;
            }

            _appDataRepository.InsertOrUpdate(new AppDataDataObject
                { Key = AppDataDataObject.AppPackageStatusKey, Value = newPackageStatus.ToString() });
        }
    }
}
