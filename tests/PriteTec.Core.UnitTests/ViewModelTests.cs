/*
 * Runs Core view models against a CoreApp test composition. Each test sets the fake clock and
 * settings, seeds a signed-in account with Seed, and builds a view model from the app's services.
 * It then runs Init or one command and reads back what the services recorded: saved timelines, the
 * seafarer's schedule, realtime outbound messages, and messaging alerts and pages. Every test
 * except the licence one creates and disposes its own CoreApp, so the view models never share data
 * across tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.UnitTests.Composition;
using PriteTec.Core.ViewModels;
using PriteTec.Sync.Model.Payloads;
using Xunit;

namespace PriteTec.Core.UnitTests
{
    public class ViewModelTests
    {
        /// <summary>
        /// Today is a Wednesday, which is why two days back in the schedule test lands on a Monday.
        /// </summary>
        private static readonly DateTime Today = new DateTime(2024, 3, 13);

        [Fact]
        public async Task Manual_work_started_tonight_fills_tomorrow_with_tomorrows_hours()
        {
            // Disposing at the end of the test gives the next test fresh services.
            using var app = new CoreApp();
            // 21:00 on Today, an hour after the 20:00 start of the segment saved below.
            app.Clock.Now = Today.AddHours(21);
            app.Settings.LoggingMode = "Manual";
            Seed.SignedIn(app, Today);
            var today = new TodayViewModel(app.Realtime, app.Messaging, app.Notifications, app.Timelines, app.Compliance, app.Clock, app.Settings,
                app.Seafarers, app.Reporter, app.SyncOverdue, app.PendingTimesheetSignoff, app.NotificationsHandler);
            // An empty colour map is enough because the assertions only read saved timelines.
            await today.Init(new Dictionary<string, Color>());

            // Saving Today's 20:00-24:00 work in Manual mode leaves tomorrow's timeline with a
            // single segment covering all of tomorrow, midnight to midnight.
            await today.UpdateWorkSegments(new List<TimelineSegment> { Seed.Work(Today, 20, 24) });

            var tomorrow = Today.AddDays(1);
            var segment = Assert.Single(app.Timelines.GetTimeline(tomorrow).WorkSegments);
            Assert.Equal((tomorrow, tomorrow.AddDays(1)), (segment.StartDateTime, segment.EndDateTime));
        }

        [Fact]
        public async Task Manual_start_work_at_the_preselected_time_predicts_from_that_start()
        {
            using var app = new CoreApp();
            // With now at 17:40, the start the command takes is 18:00, as SelectedTime shows
            // below.
            app.Clock.Now = Today.AddHours(17).AddMinutes(40);
            app.Settings.LoggingMode = "Manual";
            Seed.SignedIn(app, Today);
            // The 11:00-15:00 segment is saved before the view model exists, so Init loads it with
            // the rest of Today's timeline.
            await app.Timelines.SaveTimelineHours(new List<Timeline> { Timeline.Create(Today, new List<TimelineSegment> { Seed.Work(Today, 11, 15) }) }, false);
            var today = new TodayViewModel(app.Realtime, app.Messaging, app.Notifications, app.Timelines, app.Compliance, app.Clock, app.Settings,
                app.Seafarers, app.Reporter, app.SyncOverdue, app.PendingTimesheetSignoff, app.NotificationsHandler);
            await today.Init(new Dictionary<string, Color>());
            // Init(today) links the switch view model to the Today view model, and running the
            // command changes that view model's PredictionResult.
            var startWork = new SwitchOpenSegmentViewModel(app.Messaging, app.Seafarers, app.Settings, app.Clock, app.Analytics);
            startWork.Init(today);

            await startWork.OnSwitchOpenSegmentCommand();

            Assert.Equal(TimeSpan.FromHours(18), startWork.SelectedTime);
            // The expected prediction, 04:00 tomorrow, is ten hours after the 18:00 start, with
            // four hours of work already recorded earlier today.
            Assert.Equal(Today.AddDays(1).AddHours(4), today.PredictionResult);
        }

        [Fact]
        public async Task Change_schedule_saves_the_week_and_sends_it()
        {
            using var app = new CoreApp();
            app.Clock.Now = Today.AddHours(12);
            // dailyWork (8, 12) seeds a daily schedule ending at 12:00; the tap on the 12:00 entry
            // below moves that end to 12:30 in both the saved segment and the sent payload.
            Seed.SignedIn(app, Today, dailyWork: (8, 12));
            var changeSchedule = new ChangeScheduleViewModel(app.Messaging, app.Seafarers, app.Compliance, app.Settings, app.Clock, app.Sync);
            changeSchedule.Init(350);
            changeSchedule.StartChangeScheduleCommand.Execute(null);
            await changeSchedule.OnTapHourOfDayCommand(changeSchedule.HoursOfDay.Single(h => h.Hour == TimeSpan.FromHours(12)));
            changeSchedule.ValidateWatchkeeperDetails(true, false);

            await changeSchedule.OnChangeScheduleCommand();

            // Monday of this week, the day whose scheduled segment and payload entry are checked.
            var monday = Today.AddDays(-2);
            var segment = Assert.Single(app.Seafarers.GetScheduledSegments(monday));
            Assert.Equal((monday.AddHours(8), monday.AddHours(12.5)), (segment.StartDateTime, segment.EndDateTime));
            // Exactly one realtime message goes out; its Data is JSON that deserializes into a
            // CrewSchedule.
            var message = Assert.Single(app.Realtime.GetOutboundMessages());
            Assert.Equal("ScheduleUpdated", message.Type);
            var sent = JsonConvert.DeserializeObject<CrewSchedule>(message.Data.ToString());
            Assert.Equal(TimeSpan.FromHours(12.5), sent.Schedule.Single(d => d.Weekday == PriteTec.Common.DayOfTheWeek.Monday).WorkTimings.Single().EndTime);
            Assert.Equal("Success", app.Messaging.Alerts.Last());
        }

        [Fact]
        public async Task Timesheet_sign_off_warns_while_an_hour_record_delete_waits_to_sync()
        {
            using var app = new CoreApp();
            app.Clock.Now = Today.AddHours(12);
            Seed.SignedIn(app, Today);
            // Today's timeline is passed as both arguments, so an hour-record delete sits in the
            // outbound queue before the details page initialises.
            await app.Sync.SendHourRecordDelete(app.Timelines.GetTimelines(Today, Today), app.Timelines.GetTimelines(Today, Today));
            // A whole-month timesheet that is still NotSignedOff, so the details page would
            // otherwise offer sign-off.
            var timesheets = new TimesheetsViewModel(app.Realtime, app.Messaging, app.Files, app.Package, app.Clock, app.Seafarers)
            {
                SelectedTimesheet = new Timesheet(new DateTime(2024, 2, 1), new DateTime(2024, 2, 29), ValidationStatus.NotSignedOff)
            };
            var details = new TimesheetDetailsViewModel(app.Realtime, app.Messaging, app.Seafarers, app.Timelines, app.Sync, app.Reports, app.Clock,
                app.Reporter, app.UserPrompts, app.Analytics);

            details.Init(timesheets);

            // The delete is still queued when Init runs, and the page shows the pending-data text
            // in place of sign-off.
            Assert.Equal("HourRecordDeleted", Assert.Single(app.Realtime.GetOutboundMessages()).Type);
            Assert.True(details.IsSignOffNotAvailableTextVisible);
            Assert.Contains("pending data to sync", details.SignOffNotAvailableText);
        }

        [Fact]
        public async Task A_failed_logout_says_so_keeps_the_account_and_goes_back_to_sign_in()
        {
            using var app = new CoreApp();
            app.Clock.Now = Today.AddHours(12);
            Seed.SignedIn(app, Today);
            var logout = new LogoutViewModel(app.Accounts, app.Identity, app.Seafarers, app.Timelines, app.Realtime, app.Messaging, app.Notifications, app.UserPrompts, app.Analytics);

            Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.None; // the network drops as the logout starts
            // Connectivity is static and shared across the test process, so the finally puts
            // Internet access back even when Logout throws.
            try
            {
                await logout.Logout();
            }
            finally
            {
                Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.Internet;
            }

            // The only alert is the logout error and the only page pushed is Login, while the
            // seafarer account is kept.
            Assert.Equal(new[] { "Logout Error" }, app.Messaging.Alerts);
            Assert.Equal(new[] { "Login" }, app.Messaging.Pages);
            Assert.False(logout.IsSignInTextVisible);
            Assert.True(app.Seafarers.AccountExists);
        }

        [Fact]
        public void Non_conformity_calendar_shows_every_day_of_a_month_that_starts_on_a_sunday()
        {
            // The 30th and last day of a 30-day month whose 1st is a Sunday.
            var today = new DateTime(2024, 9, 30);
            using var app = new CoreApp();
            app.Clock.Now = today.AddHours(12);
            Seed.SignedIn(app, today);
            // One timeline for each of the 30 days back to the 1st, all NotSignedOff, with null
            // for the other three arguments.
            app.Timelines.SetTimelines(Enumerable.Range(0, 30).Select(d => Timeline.Create(today.AddDays(-d), null, null, null, ValidationStatus.NotSignedOff)).ToList());
            var calendar = new NCDaysDetailViewModel(app.Messaging, app.Clock, app.Timelines, app.Seafarers);

            calendar.Init(new Dictionary<string, Color> { ["White"] = Color.White, ["LightGray"] = Color.LightGray, ["Red"] = Color.Red, ["Blue"] = Color.Blue }, 800);

            // Days includes padding cells numbered 0 or below; without them the real days must
            // read 1 to 30 in order.
            Assert.Equal(Enumerable.Range(1, 30), calendar.Days.Where(d => d.Day > 0).Select(d => d.Day));
            // Six padding cells come before the 1st, which puts Sunday in the last column of a
            // week that starts on Monday.
            Assert.Equal(6, calendar.Days.FindIndex(d => d.Day == 1));
        }

        [Fact]
        public void Licence_page_shows_the_licence_agreement()
        {
            var licence = new LicenceViewModel(new RecordingMessagingService());

            licence.Init();

            // Init loads the licence text, which must open with the agreement's title line.
            Assert.StartsWith("DALDELOR Watchkeeper 4 - Licence Agreement", licence.LicenceText);
        }
    }
}
