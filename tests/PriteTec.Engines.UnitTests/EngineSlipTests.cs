/*
 * Tests ZenlelinComplianceEngine's grading of weekly candidates and of daily candidates that run
 * to midnight, plus two PredictionEngine cases. Candidate builds a non-conformity on Day between
 * two hour offsets with both booleans true. The Zenlelin engine regrades it, and the assertions
 * read the same object back afterwards. The prediction cases pass a seven-day interval list ending
 * at the moment predicted from.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Compliance.Core.Models;
using Prediction.Engine;
using Xunit;
using Zenlelin.Compliance.Engine;

namespace PriteTec.Engines.UnitTests;

public class EngineSlipTests
{
    private static readonly DateTimeOffset Day = Engines.Day;

    private static NonConformity Candidate(NonConformityType type, double fromHour, double toHour) =>
        new(Day, type, Day.AddHours(fromHour), Day.AddHours(toHour), true, true);

    [Theory]
    [InlineData(new[] { false, false, false }, true)]
    [InlineData(new[] { false, true, true }, false)]
    public async Task Weekly_zenlelin_exception_is_allowed_unless_used_twice_in_the_last_three_weeks(bool[] weeklyCache, bool allowed)
    {
        var weekly = Candidate(NonConformityType.MinTotalRest7, 6, 10);

        // weeklyCache carries one flag per earlier week; with two of the three set, the weekly
        // exception is refused and the candidate stays fatal.
        await new ZenlelinComplianceEngine(Engines.IntervalsPerHour).CheckForConformity(Day, [], [weekly], [], weeklyCache);

        Assert.Equal(allowed, weekly.MinTotalSevenDayException);
        Assert.Equal(!allowed, weekly.Fatal);
    }

    [Fact]
    public async Task Zenlelin_regrades_a_two_period_candidate_that_runs_to_midnight()
    {
        // 18:00 to 24:00, ending exactly at midnight after Day.
        var daily = Candidate(NonConformityType.MinTotalRest2Periods24, 18, 24);

        await new ZenlelinComplianceEngine(Engines.IntervalsPerHour).CheckForConformity(Day, [daily], [], [], []);

        Assert.False(daily.Fatal);
    }

    [Fact]
    public async Task Prediction_follows_the_regime_basis_work_with_the_rest_rules()
    {
        // 11h of work every day (77h a week, 13h rest a day): over the 72h work limit, but within the 77h rest limit.
        var week = Engines.Hours(Day.AddDays(-7), 7, t => t.Hour is >= 8 and < 19).ToList();

        var next = await new PredictionEngine(Engines.IntervalsPerHour, Engines.Regimes(TestBasis.MLC, RegimeBasis.Work, Engines.Mlc))
            .CheckForNextNonConformity(Day, week, [], []);

        // Working on from midnight, the 6h continuous rest (00-08 yesterday) drops below 6h at 02:00.
        Assert.Equal(Day.AddHours(2), next);
    }

    [Theory]
    [InlineData(-7 * 24 - 2, -7 * 24 + 2)] // starts before the 7-day window
    [InlineData(-2, 2)] // ends after now
    public async Task Prediction_takes_previous_two_period_exceptions_reaching_outside_the_week(double fromHour, double toHour)
    {
        // Now is 08:00 on Day, and the earlier exception either starts before the seven-day window
        // or ends after now.
        var now = Day.AddHours(8);
        var previous = new NonConformity(Day, NonConformityType.MinTotalRest2Periods24,
            now.AddHours(fromHour), now.AddHours(toHour), false, true);
        // A week of rest only, so the outcome depends on the earlier exception and the work
        // assumed from now on.
        var week = Engines.Hours(now.AddDays(-7), 7, _ => false).ToList();

        var next = await new PredictionEngine(Engines.IntervalsPerHour, Engines.Regimes(TestBasis.STCW, RegimeBasis.Work, Engines.Stcw))
            .CheckForNextNonConformity(now, week, [previous], []);

        // Both cases put the next non-conformity 14 hours on, at 22:00.
        Assert.Equal(now.AddHours(14), next);
    }
}
