using Newtonsoft.Json;
using PriteTec.Core.Helpers.Repository;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Repositories.DataObjects;
using SQLite;
using System;
using System.IO;
using System.Linq;

namespace PriteTec.Core.Clients
{
    public class DatabaseClient : IDatabaseClient
    {
        /// <summary>
        /// Null until the first successful Get; after that, every caller shares this one
        /// connection.
        /// </summary>
        private SQLiteConnection _connection;

        /// <summary>
        /// Must be set before the first Get; changing it later does not affect the connection that
        /// is already cached.
        /// </summary>
        public string DatabasePath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "pritetecdb.sqlite");

        public SQLiteConnection Get()
        {
            if (_connection is null)
            {
                _connection = GetSQLiteConnection();
            }
            return _connection;
        }

        private SQLiteConnection GetSQLiteConnection()
        {
            // Migrations run first, on their own connection, which is disposed before the main
            // connection is opened.
            RunMigrations();

            var connection = new SQLiteConnectionWithLock(new SQLiteConnectionString(DatabasePath, true));

            // WAL journaling, no sync on commit and in-memory temporary storage favour write speed
            // over durability if power is lost.
            var journalCommand = connection.CreateCommand("PRAGMA journal_mode = WAL;");
            var synchronousCommand = connection.CreateCommand("PRAGMA synchronous = OFF;");
            var tempStoreCommand = connection.CreateCommand("PRAGMA temp_store = MEMORY;");

            journalCommand.ExecuteScalar<string>();
            synchronousCommand.ExecuteScalar<string>();
            tempStoreCommand.ExecuteScalar<string>();

            // CreateTable creates a table only if it is missing, so this restores the tables that
            // the migration dropped.
            connection.CreateTable<TimelineDataObject>();
            connection.CreateTable<SeafarerDataObject>();
            connection.CreateTable<OutboundMessageDataObject>();
            connection.CreateTable<AppDataDataObject>();
            connection.CreateTable<UserPromptDataObject>();

            return connection;
        }

        private void RunMigrations()
        {
            using (var connection = new SQLiteConnectionWithLock(new SQLiteConnectionString(DatabasePath, true)))
            {
                try
                {
                    // GetAppCode returns int.MaxValue when no usable code is stored, and that
                    // value skips the migration entirely.
                    var appCode = GetAppCode(connection);

                    // Codes below 100023 migrate. Below 100016, every table except outbound
                    // messages is dropped; from 100016 up, the app-data table is kept as well. For
                    // example, a staging version "1.0.15" gives 100015, so app data is dropped.
                    if (appCode < 100023)
                    {
                        // The table names are read from sqlite_master, so drops also cover tables
                        // that no current data object maps to.
                        var tables = connection.CreateCommand("SELECT name FROM sqlite_master WHERE type = 'table'").ExecuteQuery<TableName>();

                        foreach (string table in tables.Select(t => t.name))
                        {
                            if (appCode < 100016)
                            {
                                if (table != nameof(OutboundMessageDataObject))
                                {
                                    connection.CreateCommand("DROP TABLE IF EXISTS " + QuoteIdentifier(table) + ";").ExecuteNonQuery();
                                }
                            }
                            else
                            {
                                if (table != nameof(OutboundMessageDataObject) && table != nameof(AppDataDataObject))
                                {
                                    connection.CreateCommand("DROP TABLE IF EXISTS " + QuoteIdentifier(table) + ";").ExecuteNonQuery();
                                }
                            }
                        }

                        // Outbound messages are rewritten with a JSON round trip, so each stored
                        // row gets its key from the current key format.
                        if (connection.GetTableInfo(nameof(OutboundMessageDataObject)).Count() > 0)
                        {
                            // The messages are read into memory before DeleteAll, so the loop
                            // reinserts them from the list and not from the emptied table.
                            var outboundMessages = connection.Table<OutboundMessageDataObject>().ToList();

                            connection.DeleteAll<OutboundMessageDataObject>();

                            foreach (var outboundMessage in outboundMessages)
                            {
                                var message = outboundMessage.ToRealtimeMessage();

                                connection.InsertOrReplace(message.ToDataObject());
                            }
                        }
                    }
                }
                catch
                {
                    // If any migration step throws, the "CurrentCrew" row of SeafarerDataObject is
                    // deleted when a CrewDataObject table exists.
                    if (connection.GetTableInfo("CrewDataObject").Count() > 0)
                    {
                        connection.Delete<SeafarerDataObject>("CurrentCrew");
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a name in double quotes and doubles any quotes inside it, so a table name taken
        /// from sqlite_master is used in DROP TABLE as one identifier.
        /// </summary>
        private static string QuoteIdentifier(string identifier)
        {
            return "\"" + (identifier ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        private int GetAppCode(SQLiteConnectionWithLock connection)
        {
            // int.MaxValue is the result whenever the table, the row, the value or the code is
            // missing, and it means no migration.
            var appCode = int.MaxValue;

            if (connection.GetTableInfo(nameof(AppDataDataObject)).Count() > 0)
            {
                var appData = connection.Find<AppDataDataObject>(AppDataDataObject.AppInfoKey);

                if (appData != null)
                {
                    if (string.IsNullOrEmpty(appData.Value) == false)
                    {
                        var appInfo = JsonConvert.DeserializeObject<AppInfo>(appData.Value);

                        // For staging API URLs, the code comes from the version string and not
                        // from the stored AppCode.
                        if (appInfo?.PriteTecApiUrl != null && appInfo.PriteTecApiUrl.Contains("mobile-api-staging"))
                        {
                            appCode = ConvertAppVersionToAppCodeForStaging(appInfo?.AppVersion);
                        }
                        else if (appInfo != null)
                        {
                            if (appInfo?.AppCode != null)
                            {
                                appCode = appInfo.AppCode.Value;
                            }
                        }
                    }
                }
            }

            return appCode;
        }

        /// <summary>
        /// Turns "major.minor.patch" into major*100000 + minor*1000 + patch; for example, "1.0.23"
        /// gives 100023. A null version, fewer than three parts or any part that is not a number
        /// falls back to int.MaxValue.
        /// </summary>
        private int ConvertAppVersionToAppCodeForStaging(string appVersion)
        {
            try
            {
                var v = appVersion.Split(".");
                return int.Parse(v[0]) * 100000 + int.Parse(v[1]) * 1000 + int.Parse(v[2]);
            }
            catch
            {
                return int.MaxValue;
            }
        }

        /// <summary>
        /// Row shape for the sqlite_master query; the lowercase property name matches the selected
        /// column.
        /// </summary>
        public class TableName
        {
            public string name { get; set; }
        }
    }
}
