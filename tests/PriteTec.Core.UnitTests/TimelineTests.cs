using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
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
            app.Clock.Now = Today.AddHours(23);
            Seed.SignedIn(app, Today);

            await app.Timelines.SaveTimelineHours(new List<Timeline> { Timeline.Create(Today, new List<TimelineSegment> { Seed.Work(Today, 4, 22) }) }, false);

            var timeline = app.Timelines.GetTimeline(Today);
            var segment = Assert.Single(timeline.WorkSegments);
            Assert.Equal((Today.AddHours(4), Today.AddHours(22)), (segment.StartDateTime, segment.EndDateTime));
            Assert.Contains(timeline.NCs, nc => nc.NonConformityType == NCType.MinTotalRest24 && nc.OccurredOn == Today);
            Assert.Equal("HourRecordUpdated", Assert.Single(app.Realtime.GetOutboundMessages()).Type);
        }
    }
}
