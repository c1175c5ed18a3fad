/*
 * Service tests that need no server: the analytics event for a version prompt, file listing by
 * pattern, package configuration, database writes under a lock, and loading a seafarer from a
 * seeded database. The tests that touch the database create their own CoreApp and dispose it with
 * using.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PriteTec.Core.Automation;
using PriteTec.Core.Exceptions;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Repositories.DataObjects;
using PriteTec.Core.Services;
using PriteTec.Core.UnitTests.Composition;
using Xunit;

namespace PriteTec.Core.UnitTests
{
    public class ServiceTests
    {
        /// <summary>
        /// Records each TrackEvent call in Events; exception and trace reports are ignored.
        /// </summary>
        private class RecordingReporter : IAppCenterReporterService
        {
            public List<(TrackEventType type, Dictionary<string, string> properties)> Events { get; } = new List<(TrackEventType, Dictionary<string, string>)>();

            public void ReportException(Exception exception) { }
            public void ReportException(Exception exception, List<string> attachments) { }
            public void ReportException(Exception exception, List<string> attachments, Dictionary<string, string> properties) { }
            public void ReportTrace(TracingException exception, List<string> attachments, Dictionary<string, string> properties = null) { }
            public void TrackEvent(TrackEventType trackEventType, Dictionary<string, string> properties) => Events.Add((trackEventType, properties));
        }

        [Fact]
        public void Version_update_prompt_is_tracked_with_its_versions()
        {
            var reporter = new RecordingReporter();

            new AnalyticsService(reporter).VersionUpdatePrompt("1.0.0", "1.1.0");

            var (type, properties) = Assert.Single(reporter.Events);
            Assert.Equal(TrackEventType.UserPrompts, type);
            // The property is keyed by the enum member's name, and its value joins the current and
            // new versions with " - ".
            Assert.Equal("1.0.0 - 1.1.0", properties[TrackEventProperty.VersionUpdateDetails.ToString()]);
        }

        [Fact]
        public void Files_are_listed_by_the_given_pattern()
        {
            // A unique temporary folder, so the listing sees only the two files written here.
            var folder = Directory.CreateTempSubdirectory("pritetec-files-").FullName;
            File.WriteAllText(Path.Combine(folder, "010324310324.pdf"), "%PDF");
            // A file that does not match the pattern, so the result shows the pattern filters.
            File.WriteAllText(Path.Combine(folder, "db1.sqlite"), "");

            var files = new FileServiceBase().GetFiles(folder, "*.pdf");

            Assert.Equal(new[] { Path.Combine(folder, "010324310324.pdf") }, files);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Package_config_names_the_environment_and_hosts()
        {
            var package = new TestPackageService("http://127.0.0.1:5001/", "http://127.0.0.1:5000");

            Assert.Equal(AppEnvironment.Staging, package.AppEnvironment);
            // The auth URL is the second host with /api/ably appended.
            Assert.Equal("http://127.0.0.1:5000/api/ably", package.AblyAuthUrl);
        }

        [Fact]
        public void A_write_or_clear_that_the_locked_database_refuses_is_not_taken_for_done()
        {
            using var app = new CoreApp();
            app.AppData.InsertOrUpdate(new AppDataDataObject { Key = "HourInterval", Value = "4" });
            // A second connection to the same database file. BEGIN EXCLUSIVE takes SQLite's
            // exclusive lock, which blocks writes from the app's connection until this connection
            // is disposed.
            using var other = new SQLite.SQLiteConnection(app.Database.DatabasePath);
            other.Execute("BEGIN EXCLUSIVE");

            // The refused write must throw, not return as though it had succeeded.
            Assert.ThrowsAny<Exception>(() => app.AppData.InsertOrUpdate(new AppDataDataObject { Key = "HourInterval", Value = "1" }));
            Assert.ThrowsAny<Exception>(() => app.AppData.RemoveAll());
        }

        [Fact]
        public void Seeded_database_loads_its_seafarer()
        {
            using var app = new CoreApp();
            var mocker = new DbObjectsMocker();
            var db = app.Database.Get();
            // The seeded rows go straight into the database that Seafarers reads.
            db.InsertOrReplace(mocker.MockCurrentCrew());
            db.InsertOrReplace(mocker.MockRegimes());

            var seafarer = app.Seafarers.GetSeafarer();

            Assert.Equal("Joe Bloggs", seafarer.FullName);
            Assert.True(seafarer.HasActiveSeaService(DateTime.Now));
            Assert.Equal("IMO STCW 2010", app.Seafarers.GetRegime(DateTime.Now).Regime.Name);
        }
    }
}
