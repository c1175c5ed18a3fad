/*
 * Timeline service tests on a local database with a fixed clock. They cover: saving hours computes
 * non-conformities and queues an outbound message; a soft save survives a later full save; updates
 * and deletes round-trip; locking a period keeps a past sea service's last day; and two helpers
 * handle edge inputs. The assembly-level attribute turns off parallel test runs across every test
 * class in this assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.UnitTests.Composition;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PriteTec.Core.UnitTests
{
    public class TimelineTests
    {
        private static readonly DateTime Today = new DateTime(2024, 3, 13);

        [Fact]
        public async Task Logged_hours_are_stored_with_their_non_conformities_and_queued_for_sync()
        {
            using var app = new CoreApp();
            // At 23:00 every segment of the day, up to 22:00, lies in the past.
            app.Clock.Now = Today.AddHours(23);
            Seed.SignedIn(app, Today);

            // Work from 04:00 to 22:00 is 18 hours, which leaves 6 hours of rest in the day, and
            // the check expects a MinTotalRest24 NC for it.
            await app.Timelines.SaveTimelineHours(new List<Timeline> { Timeline.Create(Today, new List<TimelineSegment> { Seed.Work(Today, 4, 22) }) }, false);

            var timeline = app.Timelines.GetTimeline(Today);
            var segment = Assert.Single(timeline.WorkSegments);
            Assert.Equal((Today.AddHours(4), Today.AddHours(22)), (segment.StartDateTime, segment.EndDateTime));
            Assert.Contains(timeline.NCs, nc => nc.NonConformityType == NCType.MinTotalRest24 && nc.OccurredOn == Today);
            // Exactly one HourRecordUpdated message is queued for sync.
            Assert.Equal("HourRecordUpdated", Assert.Single(app.Realtime.GetOutboundMessages()).Type);
        }

        [Fact]
        public async Task A_soft_save_of_another_day_is_kept_when_a_full_save_comes_before_its_timer()
        {
            using var app = new CoreApp();
            app.Clock.Now = Today.AddHours(12);
            Seed.SignedIn(app, Today);
            var (first, second) = (Today.AddDays(-2), Today.AddDays(-1));
            // A local helper that reads a stored day, sets its comment and returns it for saving.
            Timeline Commented(DateTime day, string comment) { var timeline = app.Timelines.GetTimeline(day); timeline.Comment = comment; return timeline; }

            // true is the save that waits for its timer; the false saves of the second day come
            // before that timer runs out.
            await app.Timelines.SaveTimelineHours(new List<Timeline> { Timeline.Create(first, new List<TimelineSegment> { Seed.Work(first, 8, 12) }) }, true);
            await app.Timelines.SaveTimelineHours(new List<Timeline> { Timeline.Create(second, new List<TimelineSegment> { Seed.Work(second, 8, 12) }) }, false);
            await app.Timelines.SaveTimelineComment(Commented(first, "Pilot on board."), true);
            await app.Timelines.SaveTimelineComment(Commented(second, "Bunkering."), false);

            // The first day's segment and comment both survive the full saves of the other day.
            Assert.Single(app.Timelines.GetTimeline(first).WorkSegments);
            Assert.Equal("Pilot on board.", app.Timelines.GetTimeline(first).Comment);
        }

        [Fact]
        public void Updated_and_deleted_timelines_are_read_as_stored()
        {
            using var app = new CoreApp();
            app.Clock.Now = Today.AddHours(12);
            Seed.SignedIn(app, Today);
            var timeline = app.Timelines.GetTimeline(Today);

            timeline.Comment = "Pilot on board.";
            app.Timelines.UpdateTimeline(timeline);
            Assert.Equal("Pilot on board.", app.Timelines.GetTimeline(Today).Comment);

            app.Timelines.DeleteTimelines();
            // The widest possible range, so any remaining timeline would show up.
            Assert.Empty(app.Timelines.GetTimelines(DateTime.MinValue, DateTime.MaxValue));
        }

        [Fact]
        public async Task Locking_a_period_with_the_last_day_of_a_past_sea_service_keeps_that_days_hours()
        {
            using var app = new CoreApp();
            app.Clock.Now = Today.AddHours(12);
            var lastDay = Today.AddDays(-3);
            // The sea service ended three days ago.
            Seed.SignedIn(app, Today, leftOn: lastDay);
            await app.Timelines.SaveTimelineHours(new List<Timeline> { Timeline.Create(lastDay, new List<TimelineSegment> { Seed.Work(lastDay, 8, 12) }) }, false);

            // The period, from eight days ago to yesterday, includes that last day.
            await app.Timelines.LockTimelines(Today.AddDays(-8), Today.AddDays(-1));

            var locked = app.Timelines.GetTimeline(lastDay);
            Assert.Equal(ValidationStatus.SignedOff, locked.ValidationStatus);
            Assert.Equal(new[] { lastDay.AddHours(8) }, locked.WorkSegments.Select(s => s.StartDateTime));
        }

        [Fact]
        public async Task Time_choices_off_the_logging_interval_are_still_offered()
        {
            // A segment from 08:10 to 11:00, picked in hourly steps.
            var times = await Task.Run(() => TimeSpan.FromMinutes(490).CalculateTimeRange(TimeSpan.FromHours(11), TimeSpan.FromMinutes(490), true, true, 1))
                .WaitAsync(TimeSpan.FromSeconds(5));

            // 08:10 comes first, then whole hours: 540 is 09:00, 600 is 10:00 and 660 is 11:00.
            Assert.Equal(new[] { 490.0, 540, 600, 660 }, times.Select(t => t.TotalMinutes));
        }

        [Fact]
        public void A_day_without_a_segment_list_on_either_side_has_no_schedule_change()
        {
            var unrecorded = Timeline.Create(Today);
            unrecorded.WorkSegments = null;
            // ScheduleHasChanged is an extension method, so it can be called on a null Timeline;
            // the other side has a null segment list.
            Assert.False(((Timeline)null).ScheduleHasChanged(unrecorded));
        }
    }
}
