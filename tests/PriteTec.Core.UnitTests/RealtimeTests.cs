/*
 * Runs the realtime service against an Ably channel whose other end the test holds, with tokens
 * issued by a LocalHttp endpoint at /api/ably. Each test builds the backend side first, then a
 * CoreApp signed in with seeded tokens, started so it connects and publishes anything queued.
 * Outbound tests subscribe on the backend side and check what saved hours publish, including
 * queuing before the connection exists. Inbound tests wire MessageReceived to the update service,
 * publish as the API client and check the stored timeline or schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IO.Ably;
using Newtonsoft.Json;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.UnitTests.Composition;
using PriteTec.Sync.Model.Payloads;
using Xunit;

namespace PriteTec.Core.UnitTests
{
    public class RealtimeTests
    {
        private static readonly DateTime Today = new DateTime(2024, 3, 13);

        // The backend's end of the seafarer's channel, signed in at the same token endpoint.
        private static async Task<IO.Ably.Realtime.IRealtimeChannel> Backend(LocalHttp auth, string authenticationId)
        {
            // Uses the same token endpoint as the app, so both ends obtain their Ably tokens from
            // the local server.
            var backend = new AblyRealtime(new ClientOptions { AuthUrl = new Uri(auth.Url + "api/ably") });
            await Seed.Until(() => backend.Connection.State == IO.Ably.Realtime.ConnectionState.Connected);
            // The channel is named "Persist:" followed by the authentication id that Tokens stores
            // for the app.
            return backend.Channels.Get("Persist:" + authenticationId);
        }

        private static async Task<CoreApp> SignedIn(LocalHttp auth, string authenticationId)
        {
            var app = new CoreApp(authUrl: auth.Url.TrimEnd('/'));
            // Sets the clock on the seeded day, so saved hours for Today fall on a day that has a
            // timeline.
            app.Clock.Now = Today.AddHours(23);
            Seed.SignedIn(app, Today);
            await Seed.Tokens(app, authenticationId);
            return app;
        }

        private static async Task<CoreApp> Online(LocalHttp auth, string authenticationId)
        {
            var app = await SignedIn(auth, authenticationId);
            // Start only begins connecting; the wait below holds until the connection is up before
            // PublishOnStart sends anything queued.
            await app.Realtime.Start();
            await Seed.Until(() => app.Realtime.HasRealtimeConnection);
            await app.Realtime.PublishOnStart();
            return app;
        }

        [Fact]
        public async Task Saved_hours_are_published_to_the_seafarers_channel()
        {
            using var auth = new LocalHttp(path => path == "/api/ably" ? (200, "{\"token\":\"ably-token\"}") : (404, ""));
            var channel = await Backend(auth, "auth-1");
            // Subscribes before the app comes online so no message is missed; TrySetResult keeps
            // only the first one.
            var received = new TaskCompletionSource<Message>();
            channel.Subscribe(m => received.TrySetResult(m));
            using var app = await Online(auth, "auth-1");

            // 04:00 to 22:00 of work leaves 6 hours of rest, so the published update should carry
            // a MinTotalRest24 non-conformity.
            await app.Timelines.SaveTimelineHours(new List<Timeline> { Timeline.Create(Today, new List<TimelineSegment> { Seed.Work(Today, 4, 22) }) }, false);

            var message = await received.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal("HourRecordUpdated", message.Name);
            var update = JsonConvert.DeserializeObject<HourRecordUpdate>(message.Data.ToString());
            var session = Assert.Single(update.AlteredSessions);
            Assert.Equal((Today, TimeSpan.FromHours(4), TimeSpan.FromHours(22)), (session.OccurredOn, session.WorkTimings.Single().StartTime, session.WorkTimings.Single().EndTime));
            Assert.Contains(update.NonConformities.Single(n => n.TestDate == Today).NonConformities, nc => nc.NonConformityType == PriteTec.Common.NonConformityType.MinTotalRest24);
            // An empty outbound queue shows that the message was sent rather than left waiting.
            Assert.Empty(app.Realtime.GetOutboundMessages());
            // The token request carried the seeded access token, so the app obtained its Ably
            // token with the stored sign-in.
            Assert.Contains(auth.Requests, r => r.authorization == "Bearer access-1");
        }

        [Fact]
        public async Task Hours_queued_before_the_connection_is_up_are_published_once_it_comes()
        {
            using var auth = new LocalHttp(path => path == "/api/ably" ? (200, "{\"token\":\"ably-token\"}") : (404, ""));
            var channel = await Backend(auth, "auth-4");
            var received = new TaskCompletionSource<Message>();
            channel.Subscribe(m => received.TrySetResult(m));
            // Signed in but never started, so there is no connection when the hours are saved.
            using var app = await SignedIn(auth, "auth-4");
            await app.Timelines.SaveTimelineHours(new List<Timeline> { Timeline.Create(Today, new List<TimelineSegment> { Seed.Work(Today, 4, 22) }) }, false);
            // With no connection this leaves the saved update in the outbound queue.
            await app.Realtime.PublishOnStart(); // the connection is not up within its waits

            // Once connected, the queued update is delivered; the queue then empties
            // asynchronously, hence the polling.
            await app.Realtime.Start();

            Assert.Equal("HourRecordUpdated", (await received.Task.WaitAsync(TimeSpan.FromSeconds(5))).Name);
            await Seed.Until(() => !app.Realtime.GetOutboundMessages().Any());
        }

        [Fact]
        public async Task Hour_record_from_the_backend_updates_the_timeline()
        {
            using var auth = new LocalHttp(path => path == "/api/ably" ? (200, "{\"token\":\"ably-token\"}") : (404, ""));
            var channel = await Backend(auth, "auth-2");
            using var app = await Online(auth, "auth-2");
            // Subscribes inbound processing by hand, since nothing in CoreApp links the client
            // event to the update service.
            app.RealtimeClient.MessageReceived += app.Updates.ProcessInboundMessages; // as the MasterDetail page joins them

            var update = new HourRecordUpdate
            {
                AlteredSessions = new List<AlteredSession> { new AlteredSession
                {
                    OccurredOn = Today, Modified = DateTime.SpecifyKind(Today.AddDays(1), DateTimeKind.Utc),
                    WorkTimings = new List<WorkTiming> { new WorkTiming { StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(12) } }
                } }
            };
            // The message is published with the API client's ClientId, as the app would receive it
            // from the backend.
            channel.Publish(new Message("HourRecordUpdated", JsonConvert.SerializeObject(update)) { ClientId = "pritetec-api-client" });

            // Processing is asynchronous, so the test polls until the timeline holds exactly one
            // work segment.
            await Seed.Until(() => app.Timelines.GetTimeline(Today).WorkSegments.Count == 1);
            var segment = app.Timelines.GetTimeline(Today).WorkSegments.Single();
            Assert.Equal((Today.AddHours(8), Today.AddHours(12)), (segment.StartDateTime, segment.EndDateTime));
        }

        [Fact]
        public async Task Schedule_from_the_master_is_stored_and_sign_in_restarts()
        {
            using var auth = new LocalHttp(path => path == "/api/ably" ? (200, "{\"token\":\"ably-token\"}") : (404, ""));
            var channel = await Backend(auth, "auth-3");
            using var app = await Online(auth, "auth-3");
            app.RealtimeClient.MessageReceived += app.Updates.ProcessInboundMessages;

            var schedule = new CrewSchedule
            {
                Id = 7, WorkHistoryId = 1, ActiveFrom = Today.AddDays(-30),
                Schedule = new List<WeekSchedule> { new WeekSchedule
                {
                    // 13 March 2024 is a Wednesday, so this timing applies to Today and gives one
                    // scheduled segment of 06:00 to 10:00.
                    Weekday = PriteTec.Common.DayOfTheWeek.Wednesday,
                    WorkTimings = new List<WorkTiming> { new WorkTiming { StartTime = TimeSpan.FromHours(6), EndTime = TimeSpan.FromHours(10) } }
                } }
            };
            channel.Publish(new Message("ScheduleUpdated", JsonConvert.SerializeObject(schedule)) { ClientId = "pritetec-api-client" });

            // A "Login" navigation records that sign-in restarted after the schedule was stored.
            await Seed.Until(() => app.Messaging.Pages.Contains("Login"));
            var segment = Assert.Single(app.Seafarers.GetScheduledSegments(Today));
            Assert.Equal((Today.AddHours(6), Today.AddHours(10)), (segment.StartDateTime, segment.EndDateTime));
            // Exactly one alert, titled "Schedule Updated", is expected for the change.
            Assert.Equal("Schedule Updated", Assert.Single(app.Messaging.Alerts));
        }
    }
}
