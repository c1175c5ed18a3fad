/*
 * Checks that a day of 04:00 to 22:00 work, evaluated under the STCW regime with the Zenlelin flag
 * on, still reports a MinTotalRest24 non-conformity. The 18 hours of work leave 6 hours of rest in
 * the day, below the regime's 10-hour minimum total rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.UnitTests.Composition;
using Xunit;

namespace PriteTec.Core.UnitTests
{
    public class ComplianceTests
    {
        private static readonly DateTime Today = new DateTime(2024, 3, 13);

        [Fact]
        public async Task Zenlelin_regime_keeps_the_non_conformities_that_the_exception_does_not_regrade()
        {
            using var app = new CoreApp();
            // Sets the current time late on the checked day, after the seeded work has ended.
            app.Clock.Now = Today.AddHours(23);
            Seed.SignedIn(app, Today, zenlelin: true);

            var ncs = await app.Compliance.CheckForConformity(Today, new List<Timeline> { Timeline.Create(Today, new List<TimelineSegment> { Seed.Work(Today, 4, 22) }) });

            Assert.Contains(ncs, nc => nc.NonConformityType == NCType.MinTotalRest24);
        }
    }
}
