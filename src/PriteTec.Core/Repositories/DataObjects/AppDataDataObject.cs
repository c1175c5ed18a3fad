/*
 * Key-value row for app settings stored in SQLite, with constants naming the keys in use.
 */
using SQLite;

namespace PriteTec.Core.Repositories.DataObjects
{
    public class AppDataDataObject : IDataObject
    {
        public const string LoggingModeKey = "LoggingMode";
        public const string HourIntervalKey = "HourInterval";
        public const string CanNotifyKey = "CanNotify";
        public const string NotificationsKey = "Notifications";
        public const string AppInfoKey = "AppInfo";

        public const string AppPackageStatusKey = "AppPackageStatus";

        public const string LastSyncOnKey = "LastSyncOn";

        /// <summary>
        /// Key is the table's primary key, so each constant maps to at most one stored value.
        /// </summary>
        [PrimaryKey]
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
