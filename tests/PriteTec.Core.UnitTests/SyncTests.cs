/*
 * Sync and report tests against LocalHttp, a local HTTP endpoint whose handler picks a status and
 * a body from the request path and records each request. Each test points a CoreApp at it, fixes
 * the clock at noon on a fixed day, marks the app signed in and stores tokens before calling a
 * service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Core.UnitTests.Composition;
using Xunit;

namespace PriteTec.Core.UnitTests
{
    public class SyncTests
    {
        /// <summary>
        /// A fixed day, so the results do not depend on when the tests run.
        /// </summary>
        private static readonly DateTime Today = new DateTime(2024, 3, 13);

        [Fact]
        public async Task Time_entry_gives_each_non_conformity_of_a_day_once()
        {
            // Every other list is empty, so the entry holds one fatal MinTotalRest7 NC on the day,
            // from 20:00 to midnight.
            var ncs = new TimeEntryNonConformities
            {
                TestDate = Today, LastUpdated = Today.AddHours(18),
                MinTotalRest7NCs = new List<NonConformity> { new NonConformity
                {
                    NonConformityType = NonConformityType.MinTotalRest7, OccurredOn = Today, StartDateTime = Today.AddHours(20), EndDateTime = Today.AddHours(24), Fatal = true
                } },
                MaxTotalWork7NCs = new List<NonConformity>(), MaxTotalWork24NCs = new List<NonConformity>(), MinContinuousRest24NCs = new List<NonConformity>(),
                MinTotalRest24NCs = new List<NonConformity>(), Opa9024NCs = new List<NonConformity>(), Opa9072NCs = new List<NonConformity>(),
                TwoDayDerogationNCs = new List<NonConformity>(), TwoPeriod24NCs = new List<NonConformity>()
            };
            // Serialized the same way the server's JSON would arrive.
            var timeEntry = JsonConvert.SerializeObject(new TimeEntry
            {
                NonConformities = new List<TimeEntryNonConformities> { ncs }, TimesheetSignOffDateRanges = new List<DateRange>(),
                AlteredSessions = new List<TimeEntryAlteredSession>(), DailyComments = new List<TimeEntryDailyComment>()
            });
            // time-entry returns the entry, timesheet-signoffs returns an empty list, and any
            // other path returns 404.
            using var api = new LocalHttp(path => path.EndsWith("/time-entry") ? (200, timeEntry) : path.EndsWith("/timesheet-signoffs") ? (200, "[]") : (404, ""));
            using var app = new CoreApp(apiUrl: api.Url);
            app.Clock.Now = Today.AddHours(12);
            Seed.SignedIn(app, Today);
            await Seed.Tokens(app, "auth-1");

            var crewTimeEntry = await app.Sync.GetTimeEntry();

            var timeline = crewTimeEntry.Timelines.Single(t => t.Date == Today);
            // Exactly one NC on the day: the entry's NC is not doubled when it is mapped into the
            // timeline.
            var nc = Assert.Single(timeline.NCs);
            Assert.Equal(Models.Enums.NCType.MinTotalRest7, nc.NonConformityType);
            // LastUpdated at 18:00 local time is compared in UTC, so the check holds in any time
            // zone.
            Assert.Equal(Today.AddHours(18).ToUniversalTime(), timeline.NCsLastUpdated.UtcDateTime);
        }

        [Fact]
        public async Task A_report_render_waits_for_each_progress_answer()
        {
            using var api = new LocalHttp(path =>
            {
                // Every request that is not a progress request gets the render answer, which
                // carries document id doc-1.
                if (!path.EndsWith("/progress")) return (200, "{\"documentId\":\"doc-1\",\"viewId\":\"view-1\"}");
                // Blocks the handler for 1.5 s before it answers.
                Thread.Sleep(1500); // the progress takes time to answer
                return (200, "true");
            });
            using var app = new CoreApp(apiUrl: api.Url);
            app.Clock.Now = Today.AddHours(12);
            Seed.SignedIn(app, Today);
            await Seed.Tokens(app, "auth-1");

            Assert.Equal("doc-1", await app.Reports.RenderReport(new Models.DataModels.Timesheet(Today.AddDays(-7), Today, Models.Enums.ValidationStatus.NotSignedOff)));
            // A single progress request: the render waits for its answer and does not send another
            // while it is outstanding.
            Assert.Single(api.Requests, r => r.path.EndsWith("/progress"));
        }

        [Fact]
        public async Task Joining_a_vessel_asks_again_when_the_backend_warns_of_recorded_hours()
        {
            // Vessel and rank lists each hold one entry; every other path, including onboard,
            // answers 400 with error code 4.
            using var api = new LocalHttp(path => path.EndsWith("/vessels") ? (200, "[{\"id\":2,\"name\":\"MV Coral Bay\"}]")
                : path.EndsWith("/ranks") ? (200, "[{\"id\":21,\"name\":\"Second Engineer\"}]")
                : (400, "{\"errorCode\":4,\"errorMessage\":\"There are hours recorded after the date.\"}"));
            using var app = new CoreApp(apiUrl: api.Url);
            app.Clock.Now = Today.AddHours(12);
            // The sea service ended five days ago, so the seafarer is not on any vessel.
            Seed.SignedIn(app, Today, leftOn: Today.AddDays(-5));
            await Seed.Tokens(app, "auth-1");
            var join = new ViewModels.JoinVesselViewModel(app.Realtime, app.Messaging, app.Clock, app.Seafarers, app.Analytics, app.Sync, app.Reporter);
            // Init runs before the command.
            await join.Init();

            await join.OnOnboardCommand();

            // Confirmed, warned (code 4), confirmed again: the retry goes out and its refusal is shown.
            Assert.Equal(new[] { "Join Vessel Request", "Join Vessel Error", "Join Vessel Error" }, app.Messaging.Alerts);
            // Two onboard requests: the first one, and the retry after the warning.
            Assert.Equal(2, api.Requests.Count(r => r.path.EndsWith("/onboard")));
        }

        [Fact]
        public async Task Api_calls_go_out_with_the_current_token()
        {
            // Every path answers an empty JSON array.
            using var api = new LocalHttp(path => (200, "[]"));
            using var app = new CoreApp(apiUrl: api.Url);
            app.Clock.Now = Today.AddHours(12);
            Seed.SignedIn(app, Today);
            await Seed.Tokens(app, "auth-1");

            await app.Sync.GetVessels();
            // Overwrites the stored access token under the key prefixed with the crew id.
            await app.Storage.SetAsync($"{Seed.CrewId}_AccessToken", "access-2");
            await app.Sync.GetVessels();

            // The second header shows that the token is read from storage on each call, not cached
            // from the first call.
            Assert.Equal(new[] { "Bearer access-1", "Bearer access-2" }, api.Requests.Select(r => r.authorization));
        }
    }
}
