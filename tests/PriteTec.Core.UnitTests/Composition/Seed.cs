/*
 * Seeds a signed-in seafarer's data into a CoreApp so tests can start after a sign-in without
 * running one. SignedIn stores the seafarer with one work history, an STCW regime, an optional
 * fixed daily schedule and ten empty timelines around today. Tokens stores the per-crew tokens
 * under keys prefixed with the crew id. Until polls a condition for asynchronous results, and Work
 * builds a work segment from hour offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using Xunit;

namespace PriteTec.Core.UnitTests.Composition
{
    /// <summary>What a sign-in leaves in the store (SyncService.SetSeafarerAccount, then the timelines of GetTimeEntry).</summary>
    public static class Seed
    {
        public const int CrewId = 123;

        // The app's "IMO STCW 2010" regime (DbObjectsMocker), with or without the Zenlelin exception.
        public static string Stcw(bool zenlelin) =>
            "{\"minTotalRestInSevenDays\":77.00,\"minTotalRestInTwentyFourHours\":10.00,\"minContRestInTwentyFourHours\":6.00,\"checkOpa90\":false," +
            "\"opa90MaxWorkInTwentyFourHours\":15.00,\"opa90MaxWorkInSeventyTwoHours\":36.00,\"checkZenlelinException\":" + (zenlelin ? "true" : "false") + ",\"zenlelinExceptionMinRest\":10.00}";

        /// <summary>A seafarer on board from a month before <paramref name="today"/> (until <paramref name="leftOn"/>), under STCW, with the given daily work (null: no schedule).</summary>
        public static void SignedIn(CoreApp app, DateTime today, bool zenlelin = false, (int from, int to)? dailyWork = null, DateTime? leftOn = null)
        {
            // Work history, regime and schedule all start 30 days back, so every seeded timeline
            // day falls inside them.
            var from = today.AddDays(-30);
            // ActiveTo is leftOn, which stays null when the seafarer has not left.
            app.Seafarers.SetSeafarer(new Seafarer("joe.bloggs", new Crew
            {
                Id = CrewId, FirstName = "Joe", LastName = "Bloggs", EmailAddress = "joe@bloggs.example", WorkspaceId = 10,
                WorkHistories = new List<WorkHistory> { new WorkHistory { PlaceOfWorkId = 22, PlaceOfWork = "MV Example", RankId = 1, Rank = "Master", ActiveFrom = from, ActiveTo = leftOn } }
            }));
            // The regime runs to DateTime.MaxValue, so it stays active for any later date a test
            // checks.
            app.Seafarers.SetRegimes(new List<DatedRegime> { new DatedRegime
            {
                ActiveFrom = from, ActiveTo = DateTime.MaxValue,
                Regime = new Regime { Id = 3, Name = "IMO STCW 2010", TestBasis = TestBasis.STCW, Basis = RegimeBasis.Rest, TestConfiguration = Stcw(zenlelin) }
            } });
            // With no dailyWork no schedule is stored.
            if (dailyWork is { } work)
            {
                // The same timing goes on every weekday, e.g. dailyWork (8, 17) gives 08:00 to
                // 17:00 each day.
                var day = new WorkTiming { StartTime = TimeSpan.FromHours(work.from), EndTime = TimeSpan.FromHours(work.to) };
                app.Seafarers.SetSchedules(new List<CrewSchedule> { new CrewSchedule
                {
                    Id = 1, ActiveFrom = from, ActiveTo = DateTime.MaxValue,
                    Schedule = Enum.GetValues(typeof(DayOfTheWeek)).Cast<DayOfTheWeek>()
                        .Select(d => new WeekSchedule { Weekday = d, WorkTimings = new List<WorkTiming> { day }, WorkStates = new List<WorkState>() }).ToList()
                } });
            }
            // Range(-8, 10) yields offsets -8 through 1: from eight days before today through
            // tomorrow, e.g. 5 to 14 March for 13 March.
            app.Timelines.SetTimelines(Enumerable.Range(-8, 10)
                .Select(d => Timeline.Create(today.AddDays(d), null, null, null, ValidationStatus.NotSignedOff)).ToList());
        }

        /// <summary>The tokens a sign-in stores (AccountService keys), valid for an hour.</summary>
        public static async Task Tokens(CoreApp app, string authenticationId)
        {
            // Keys take the crew id as prefix, e.g. "123_AccessToken".
            await app.Storage.SetAsync($"{CrewId}_AccessToken", "access-1");
            await app.Storage.SetAsync($"{CrewId}_RefreshToken", "refresh-1");
            // The expiry is one hour after the app clock's Now, so a test that moves the clock
            // past it sees the token expire.
            await app.Storage.SetAsync($"{CrewId}_AccessTokenExpiration", app.Clock.Now.AddHours(1).ToString());
            await app.Storage.SetAsync($"{CrewId}_AuthenticationId", authenticationId);
        }

        public static async Task Until(Func<bool> condition)
        {
            // Polls at most 100 times 50 ms, about five seconds, then asserts once more so a
            // timeout fails with the condition still false.
            for (var i = 0; i < 100 && !condition(); i++) await Task.Delay(50);
            Assert.True(condition());
        }

        /// <summary>
        /// Hours are offsets from the day's midnight: Work(day, 4, 22) runs 04:00 to 22:00.
        /// </summary>
        public static TimelineSegment Work(DateTime day, double fromHour, double toHour) =>
            TimelineSegment.CreateWork(day.AddHours(fromHour), day.AddHours(toHour));
    }
}
