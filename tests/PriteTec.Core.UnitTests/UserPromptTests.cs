/*
 * Tests of two prompt handlers on a local database: one schedules a possible-NC notification when
 * logged hours run past the schedule, and one shows a sync-overdue alert once and then opens the
 * Login page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.LocalNotifications;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Repositories.DataObjects;
using PriteTec.Core.UnitTests.Composition;
using Xunit;

namespace PriteTec.Core.UnitTests
{
    public class UserPromptTests
    {
        private static readonly DateTime Today = new DateTime(2024, 3, 13);

        [Fact]
        public async Task Working_on_past_the_schedule_schedules_a_possible_nc_notification()
        {
            using var app = new CoreApp();
            app.Clock.Now = Today.AddHours(21);
            // Scheduled work runs from 08:00 to 20:00, but the work logged at 21:00 runs from
            // 08:00 to midnight.
            Seed.SignedIn(app, Today, dailyWork: (8, 20));
            await app.Timelines.SaveTimelineHours(new List<Timeline> { Timeline.Create(Today, new List<TimelineSegment> { Seed.Work(Today, 8, 24) }) }, false);

            await app.NotificationsHandler.Handle(new UserPromptNotificationFlow());

            // 21.75 hours is 21:45, fifteen minutes before the expected 22:00 NC.
            Assert.Contains(CrossLocalNotifications.Current.Scheduled.Values, n => n.Title == "Possible NC at 22:00" && n.NotifyTime == Today.AddHours(21.75));
        }

        [Fact]
        public async Task A_week_without_sync_prompts_once_a_day_to_go_online()
        {
            using var app = new CoreApp();
            app.Clock.Now = Today.AddHours(9);
            // The last sync was eight days ago, more than a week.
            app.AppData.InsertOrUpdate(new AppDataDataObject { Key = AppDataDataObject.LastSyncOnKey, Value = app.Clock.UtcNow.AddDays(-8).ToString() });
            var first = new UserPromptNotificationFlow();
            var second = new UserPromptNotificationFlow();

            await app.SyncOverdue.Handle(first);
            await app.SyncOverdue.Handle(second);

            Assert.Equal(new[] { "Data Sync Overdue" }, app.Messaging.Alerts);
            Assert.Equal(new[] { "Login" }, app.Messaging.Pages);
            // The prompt stops the first flow; the second flow continues because no alert is shown
            // again.
            Assert.False(first.CanContinue);
            Assert.True(second.CanContinue);
        }
    }
}
