/*
 * End-to-end tests that build the server program in-process on a port the OS picks, point a fresh
 * CoreApp at it, and drive sign-in, token refresh, crew changes, time entry, reports, update
 * prompts and realtime publishing through the app's services. xUnit calls InitializeAsync before
 * each test and DisposeAsync after it, so every test gets its own server and app. A test that
 * needs another token lifetime disposes both and calls Start again itself. Most tests call SignIn
 * first, because later calls need the stored account and a bearer token. Tests that push data
 * through the outbound queue also call Online, then poll Realtime.LastSyncedOn before they check
 * the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;
using IO.Ably;
using Microsoft.AspNetCore.Builder;
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.UnitTests.Composition;
using Xunit;

namespace PriteTec.Core.UnitTests
{
    /// <summary>The jobs that talk to the backend and sign-in, through PriteTec.Core's services, against stubs/Server hosted on a free loopback port.</summary>
    public class ServerJobsTests : IAsyncLifetime
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so this date is captured once per test
        /// and stays fixed even if the test runs past midnight.
        /// </summary>
        private readonly DateTime _today = DateTime.Today;
        /// <summary>
        /// Day 1 of the current month, the anchor for monthly timesheets: for any day in month M
        /// this is the 1st of M, and AddMonths(-2) gives the 1st of M-2.
        /// </summary>
        private readonly DateTime _month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        /// <summary>
        /// Start replaces both fields, so DisposeAsync always releases whichever pair is current,
        /// including the pair from a mid-test restart.
        /// </summary>
        private WebApplication _server;
        private CoreApp _app;

        /// <summary>
        /// A 300-second access-token lifetime, long enough that no token expires during an ordinary
        /// test.
        /// </summary>
        public Task InitializeAsync() => Start(300);

        public async Task DisposeAsync()
        {
            _app.Dispose();
            await _server.DisposeAsync();
        }

        private async Task Start(int accessTokenLifetime)
        {
            // Port 0 makes the OS choose a free port. The lifetime is passed as a command-line
            // setting, in seconds; the refresh test sets it to 4 and waits 4.2 s.
            _server = PriteTec.Server.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--AccessTokenLifetime", accessTokenLifetime.ToString() });
            await _server.StartAsync();
            // The bound address, including the chosen port, is only known after StartAsync.
            var url = _server.Urls.First();
            // The same server answers both base URLs; the first carries a trailing slash.
            // RedirectBrowser performs the browser step of the login without any UI.
            _app = new CoreApp(url + "/", url, new RedirectBrowser());
        }

        // What LoginViewModel.OnlineLogin does.
        private async Task<IdentityLoginResult> SignIn()
        {
            // Runs the whole login through RedirectBrowser; the assertion stops the test here if
            // the server refused it.
            var login = await _app.Identity.OnlineLogin();
            Assert.Equal(AuthResult.Authenticated, login.AuthResult);
            // No account is saved yet, so the fresh access token is passed explicitly; the Value
            // of the result is the id that SaveAccount stores the account under.
            var crewId = await _app.Sync.SetSeafarerAccount(login.Username, login.LoginResult.AccessToken);
            // Later token lookups such as Accounts.GetAccessToken and Identity.GetBearerToken are
            // used only after this step has run.
            await _app.Accounts.SaveAccount(crewId.Value, login.LoginResult);
            return login;
        }

        // What the app does once signed in: the realtime connection, then the outbound queue.
        private async Task Online()
        {
            await _app.Realtime.Start();
            // Seed.Until polls the condition, so the queue is flushed only after the realtime
            // connection reports itself up.
            await Seed.Until(() => _app.Realtime.HasRealtimeConnection);
            await _app.Realtime.PublishOnStart();
        }

        /// <summary>
        /// Reads the crew straight from the server API, not from the local database, so the
        /// assertions see the server's state.
        /// </summary>
        private async Task<Crew> CurrentCrew() => await _app.MobileApi.GetCurrentCrew(new Uri(_app.Package.PriteTecApiUrl), await _app.Identity.GetBearerToken());

        [Fact]
        public async Task Sign_in_loads_the_seafarer_with_schedules_and_regimes()
        {
            var login = await SignIn();

            Assert.Equal("Maria Santos", login.Username);
            var seafarer = _app.Seafarers.GetSeafarer();
            Assert.Equal((42, "maria.santos@example.com"), (seafarer.CrewId, _app.Seafarers.Email));
            Assert.True(seafarer.HasActiveSeaService(_today));
            Assert.Equal("IMO STCW 2010", _app.Seafarers.GetRegime(_today).Regime.Name);
            // Monday of the current week. DayOfWeek counts Sunday as 0, so (d + 6) % 7 is the
            // number of days since Monday: Wednesday (3) gives 2, and Sunday (0) gives 6.
            var monday = _today.AddDays(-(((int)_today.DayOfWeek + 6) % 7));
            // Only Monday's work segments are compared. The seeded schedule starts them at 04:00
            // and 16:00.
            Assert.Equal(new[] { monday.AddHours(4), monday.AddHours(16) }, _app.Seafarers.GetScheduledSegments(monday).Where(s => s.WorkType == "Work").Select(s => s.StartDateTime));
        }

        [Fact]
        public async Task An_expired_access_token_is_refreshed_and_the_rotated_refresh_token_kept()
        {
            // Tears down the pair started by InitializeAsync and starts a server whose access
            // tokens live 4 seconds.
            await DisposeAsync();
            await Start(4);
            await SignIn();
            var expired = await _app.Accounts.GetAccessToken();
            // 4.2 s is just past the 4-second lifetime, so the stored token is now expired.
            await Task.Delay(4200);

            // A token that differs from the stored one shows that GetBearerToken refreshed rather
            // than returning the expired token.
            var fresh = await _app.Identity.GetBearerToken();

            Assert.NotEqual(expired, fresh);
            // An authorized call made with the refreshed token succeeds and returns the server's
            // two seeded vessels.
            Assert.Equal(2, (await _app.Sync.GetVessels()).Count);
            // A second refresh can only succeed if the rotated refresh token from the first
            // refresh was stored.
            Assert.Equal(AuthResult.Authenticated, (await _app.Identity.QuickRefreshToken()).AuthResult);
        }

        [Fact]
        public async Task Departing_joining_and_leaving_a_vessel_change_the_crew_on_the_server()
        {
            await SignIn();

            // Hours are recorded three days ago: departing before them needs the seafarer's consent (the retry).
            Assert.Equal(4, (await _app.Sync.RequestDeparture(_today.AddDays(-5), DepartureWorkHistoryState.OnLeave, false)).ErrorCode);
            // The same request, now with the consent flag set.
            Assert.True((await _app.Sync.RequestDeparture(_today.AddDays(-5), DepartureWorkHistoryState.OnLeave, true)).IsSuccess);
            // After departure only the closed work history remains; it ends on the departure date
            // with state OnLeave.
            var departed = Assert.Single((await CurrentCrew()).WorkHistories);
            Assert.Equal((_today.AddDays(-5), WorkHistoryState.OnLeave), (departed.ActiveTo, departed.State));

            // Vessel 2 and rank 21 are the ids the next assertion checks by name.
            Assert.True((await _app.Sync.RequestOnboard(_today.AddDays(-2), 2, 21, true, false)).IsSuccess);
            var joined = (await CurrentCrew()).ActiveWorkHistory;
            Assert.Equal(("MV Coral Bay", "Second Engineer", _today.AddDays(-2)), (joined.PlaceOfWork, joined.Rank, joined.ActiveFrom));
            // Reloads the local account from the server so that Seafarers sees the new sea
            // service.
            await _app.Sync.SetSeafarerAccount("Maria Santos", await _app.Identity.GetBearerToken());
            Assert.True(_app.Seafarers.GetSeafarer().HasActiveSeaService(_today));

            // The new sea service's schedule is given an end date: it still applies within it.
            await Online();
            var schedule = _app.Seafarers.GetSchedule(_today);
            // Only ActiveTo changes, and the week list is empty. The payload goes through the
            // realtime queue, which is why Online ran first.
            await _app.Sync.SendCrewSchedule(new PriteTec.Sync.Model.Payloads.CrewSchedule
            {
                Id = schedule.Id.Value, WorkHistoryId = 2, ActiveFrom = schedule.ActiveFrom.Value, ActiveTo = _today.AddDays(7),
                Schedule = new List<PriteTec.Sync.Model.Payloads.WeekSchedule>()
            });
            // On a fresh app LastSyncedOn stays null until a sync completes, so its first value
            // marks that the schedule was sent.
            await Seed.Until(() => _app.Realtime.LastSyncedOn != null);
            await _app.Sync.SetSeafarerAccount("Maria Santos", await _app.Identity.GetBearerToken());
            Assert.Equal(_today.AddDays(7), _app.Seafarers.GetSchedule(_today)?.ActiveTo);

            // Offboarding today closes the active history, so the crew has none active and the
            // last history ends today.
            Assert.True((await _app.Sync.RequestOffboard(_today, false)).IsSuccess);
            var crew = await CurrentCrew();
            Assert.Null(crew.ActiveWorkHistory);
            Assert.Equal(_today, crew.WorkHistories.Last().ActiveTo);
        }

        [Fact]
        public async Task Time_entry_locked_dates_timesheets_vessels_and_ranks_come_from_the_server()
        {
            await SignIn();

            var entry = await _app.Sync.GetTimeEntry();
            // The server seeds hours three days ago; Single fails if that day is missing or
            // appears twice.
            var recorded = entry.Timelines.Single(t => t.Date == _today.AddDays(-3));
            Assert.Equal("Cargo operations in the afternoon.", recorded.Comment);
            Assert.Equal(new[] { 4, 14 }, recorded.WorkSegments.Select(s => s.StartTime.Hours)); // 13:00-14:00 was unpaid

            // The month two before this one is signed off, last month not.
            var signedOff = _month.AddMonths(-2);
            var locked = await _app.Sync.GetLockedTimelineDates();
            // The locked dates are every day of that month, in order: a 31-day month gives 31
            // dates starting on its 1st.
            Assert.Equal(Enumerable.Range(0, DateTime.DaysInMonth(signedOff.Year, signedOff.Month)).Select(d => signedOff.AddDays(d)), locked);
            // Every timeline on a locked date already carries SignedOff.
            Assert.All(entry.Timelines.Where(t => locked.Contains(t.Date)), t => Assert.Equal(ValidationStatus.SignedOff, t.ValidationStatus));

            // The server's timesheets are written to the local store, then read back.
            _app.Seafarers.SetTimesheets(entry.Timesheets);
            var timesheets = _app.Seafarers.GetAllTimesheets();
            Assert.Equal(ValidationStatus.SignedOff, timesheets.Single(t => t.StartDate == signedOff).ValidationStatus);
            Assert.All(timesheets.Where(t => t.StartDate != signedOff), t => Assert.Equal(ValidationStatus.NotSignedOff, t.ValidationStatus));

            Assert.Equal(new[] { "MV Northern Star", "MV Coral Bay" }, (await _app.Sync.GetVessels()).Select(v => v.Name));
            Assert.Equal(new[] { "Chief Engineer", "Second Engineer", "Oiler" }, (await _app.Sync.GetRanks(2)).Select(r => r.Name));
        }

        [Fact]
        public async Task A_report_is_rendered_downloaded_and_saved_and_the_sign_off_document_names_its_status()
        {
            await SignIn();
            // A ten-day period ending yesterday, not signed off.
            var timesheet = new Timesheet(_today.AddDays(-10), _today.AddDays(-1), ValidationStatus.NotSignedOff);

            // Rendering returns a document id, which the download needs; the downloaded bytes are
            // then saved under a file name.
            var documentId = await _app.Reports.RenderReport(timesheet);
            var pdf = await _app.Reports.DownloadReport(documentId);
            var path = await _app.Reports.SaveReport(pdf, "test-" + timesheet.Filename, true);

            // Latin-1 maps each byte to exactly one char, so the binary PDF can be searched as
            // text without decoding errors.
            var text = Encoding.Latin1.GetString(pdf);
            Assert.StartsWith("%PDF-", text);
            Assert.Contains("Maria Santos", text);
            Assert.Contains($"{timesheet.StartDate:yyyy-MM-dd} to {timesheet.EndDate:yyyy-MM-dd}", text);
            Assert.Equal(pdf, System.IO.File.ReadAllBytes(path));
            // With the last argument false, saving under an existing name returns the same path
            // and leaves the file's bytes unchanged.
            Assert.Equal(path, await _app.Reports.SaveReport(new byte[] { 1 }, "test-" + timesheet.Filename, false));
            Assert.Equal(pdf, System.IO.File.ReadAllBytes(path)); // not to be overwritten
            System.IO.File.Delete(path);

            // A whole signed-off month: from the 1st two months back to the day before the 1st of
            // last month, which is that month's last day.
            var signedOff = await _app.Reports.DownloadTimesheetSignOffReport(new Timesheet(_month.AddMonths(-2), _month.AddMonths(-1).AddDays(-1), ValidationStatus.SignedOff));
            Assert.Contains("Status: SignedOff", Encoding.Latin1.GetString(signedOff));
        }

        [Fact]
        public async Task A_newer_app_version_on_the_server_prompts_an_update()
        {
            await SignIn();
            // The handler sets CanContinue to false on this flow when it shows a prompt.
            var flow = new UserPromptNotificationFlow();

            await _app.VersionUpdate.Handle(flow);

            Assert.False(flow.CanContinue);
            Assert.Equal(new[] { "New Version Available" }, _app.Messaging.Alerts);
            // The store is opened once, from the same prompt.
            Assert.Equal(1, _app.Store.Launches);

            // Asked at most once in two days, also after a day in which the app kept running.
            _app.Clock.Now = DateTime.Now.AddDays(1);
            await _app.VersionUpdate.Handle(new UserPromptNotificationFlow());
            // Still only the first alert.
            Assert.Single(_app.Messaging.Alerts);
        }

        [Fact]
        public async Task The_dashboards_pdf_of_this_month_is_this_years_timesheet()
        {
            await SignIn();
            // The file name is the full month name followed by the four-digit year.
            var path = System.IO.Path.Combine(_app.Package.TimesheetsPath, $"{_today:MMMMyyyy}.pdf");
            // Deleted first so that the file read below can only come from this run.
            System.IO.File.Delete(path);
            // Two timesheets start on the 1st of the same calendar month, one a year back and one
            // this year; the report read below must cover this year's.
            _app.Seafarers.SetTimesheets(new List<Timesheet>
            {
                new Timesheet(_month.AddYears(-1), _month.AddYears(-1).AddMonths(1).AddDays(-1), ValidationStatus.SignedOff),
                new Timesheet(_month, _month.AddMonths(1).AddDays(-1), ValidationStatus.NotSignedOff)
            });
            // The view model is built directly from the app's services, without any page.
            var dashboard = new PriteTec.Core.ViewModels.DashboardViewModel(_app.Realtime, _app.Messaging, _app.Timelines, _app.Clock, _app.Package,
                _app.Reports, _app.Files, _app.Seafarers, _app.Compliance, _app.Reporter);

            dashboard.CurrentMonthsPdfCommand.Execute(null);

            // The test treats the button turning visible as the signal that the command has
            // written the PDF.
            await Seed.Until(() => dashboard.IsCurrentMonthsPdfButtonVisible);
            var report = Encoding.Latin1.GetString(System.IO.File.ReadAllBytes(path));
            System.IO.File.Delete(path);
            Assert.Contains($"{_month:yyyy-MM-dd} to", report);
        }

        [Fact]
        public async Task Outbound_messages_reach_the_seafarers_realtime_channel_with_a_token_from_the_server()
        {
            var login = await SignIn();
            // The user's sub claim names the channel, "Persist:" followed by the claim value.
            var sub = login.LoginResult.User.Claims.Single(c => c.Type == "sub").Value;
            // A second, separate realtime client gets its token from the server's auth URL using
            // the same bearer token.
            var observer = new AblyRealtime(new ClientOptions
            {
                AuthUrl = new Uri(_app.Package.AblyAuthUrl),
                AuthHeaders = { ["Authorization"] = "Bearer " + login.LoginResult.AccessToken }
            });
            var received = new TaskCompletionSource<Message>();
            var channel = observer.Channels.Get("Persist:" + sub);
            channel.Subscribe(m => received.TrySetResult(m));
            // The observer attaches before the app publishes, so it cannot miss the message.
            Assert.False((await channel.AttachAsync()).IsFailure);

            await _app.Realtime.Start();
            // Up to 50 polls of 100 ms each, about 5 seconds. Unlike Online, a timeout here does
            // not fail the test; the wait for the message does.
            for (var i = 0; i < 50 && !_app.Realtime.HasRealtimeConnection; i++) await Task.Delay(100);
            await _app.Realtime.PublishOnStart();
            await _app.Sync.SendAppInfo("1.0.0");

            // WaitAsync throws TimeoutException if nothing arrives within 5 seconds.
            var message = await received.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal("ApplicationInformation", message.Name);
            // An empty outbound queue shows the app treated the message as delivered.
            Assert.Empty(_app.Realtime.GetOutboundMessages());
        }

        [Fact]
        public async Task A_timesheet_signed_off_in_the_app_is_still_signed_off_at_the_next_sign_in()
        {
            await SignIn();
            await Online();
            // Last month's timesheet is seeded as not signed off.
            var lastMonth = (await _app.Sync.GetTimeEntry()).Timesheets.Single(t => t.StartDate == _month.AddMonths(-1));
            Assert.Equal(ValidationStatus.NotSignedOff, lastMonth.ValidationStatus);

            await _app.Sync.SendDigitalSignature(lastMonth, "signature");
            await Seed.Until(() => _app.Realtime.LastSyncedOn != null);
            // Signing in again reloads from the server, so the status checked next comes from the
            // server, not from local state.
            await SignIn();

            Assert.Equal(ValidationStatus.SignedOff, (await _app.Sync.GetTimeEntry()).Timesheets.Single(t => t.StartDate == lastMonth.StartDate).ValidationStatus);
            // Signing off also locks the month's days; its first day is checked.
            Assert.Contains(lastMonth.StartDate, await _app.Sync.GetLockedTimelineDates());
        }

        [Fact]
        public async Task Hours_logged_on_a_past_day_reach_the_months_report_and_come_back_at_the_next_sign_in()
        {
            await SignIn();
            await Online();
            // The server's timelines are loaded first, so the save edits existing days.
            _app.Timelines.SetTimelines((await _app.Sync.GetTimeEntry()).Timelines);
            var day = _today.AddDays(-1);

            // Saved with the flag off, the form the timeline tests use for the full save. The
            // change then syncs through the queue.
            await _app.Timelines.SaveTimelineHours(new List<Timeline> { Timeline.Create(day, new List<TimelineSegment> { Seed.Work(day, 6, 18) }) }, false);
            await Seed.Until(() => _app.Realtime.LastSyncedOn != null);

            // The month that holds yesterday, from its 1st to its last day. On the 1st of a month,
            // this is the previous month.
            var month = new Timesheet(new DateTime(day.Year, day.Month, 1), new DateTime(day.Year, day.Month, DateTime.DaysInMonth(day.Year, day.Month)), ValidationStatus.NotSignedOff);
            var report = Encoding.Latin1.GetString(await _app.Reports.DownloadReport(await _app.Reports.RenderReport(month)));
            Assert.Contains($"{day:yyyy-MM-dd} work 06:00-18:00", report);
            await SignIn();
            // After a new sign-in, the server returns exactly the one work segment that was
            // logged.
            var logged = (await _app.Sync.GetTimeEntry()).Timelines.Single(t => t.Date == day).WorkSegments.Where(s => s.WorkType == "Work");
            Assert.Equal(new[] { (day.AddHours(6), day.AddHours(18)) }, logged.Select(s => (s.StartDateTime, s.EndDateTime)));
        }

        // Does a browser's part of the sign-in: opens the authorize URL and hands back the redirect to the app's callback.
        private class RedirectBrowser : IBrowser
        {
            public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
            {
                // Redirects are not followed, so the Location header of the first response can be
                // read.
                using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
                var response = await http.GetAsync(options.StartUrl, cancellationToken);
                // OriginalString keeps the URL as the server wrote it, query included, for the
                // login client to parse.
                var location = response.Headers.Location?.OriginalString;
                // Success only if the server redirected straight to EndUrl; any other answer
                // becomes an error that carries the status code.
                return location != null && location.StartsWith(options.EndUrl)
                    ? new BrowserResult { ResultType = BrowserResultType.Success, Response = location }
                    : new BrowserResult { ResultType = BrowserResultType.UnknownError, Error = response.StatusCode.ToString() };
            }
        }
    }
}
