/*
 * Engines holds shared fixtures for the engine tests: a UTC-midnight Day, regime configurations as
 * JSON, and helpers that turn a work predicate into an interval array and non-conformities into
 * start/end pairs. Check evaluates Day against eight days of intervals starting seven days
 * earlier, so one predicate shapes both the prior week and Day itself. EngineTests runs
 * single-regime checks with these helpers. The prediction tests build seven days ending at now and
 * read back a single time.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Compliance.Core.Models;
using Compliance.Engine;
using Prediction.Engine;
using Xunit;
using Zenlelin.Compliance.Engine;

namespace PriteTec.Engines.UnitTests;

// Regimes built as PriteTec.Core's ComplianceExtension.ToEngineRegime builds them; 4 intervals per hour as the app's ComplianceClient.
internal static class Engines
{
    /// <summary>
    /// One day is 24 * 4 = 96 entries, and every array length follows from this.
    /// </summary>
    public const int IntervalsPerHour = 4;
    public static readonly DateTimeOffset Day = new(2024, 3, 6, 0, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// Limits in hours: at most 14h work in 24h and 72h in seven days, at least 10h rest in 24h,
    /// 77h in seven days and 6h continuous.
    /// </summary>
    public const string Mlc = "{\"minTotalRestInSevenDays\":77.00,\"maxTotalWorkInSevenDays\":72.00,\"maxTotalWorkInTwentyFourHours\":14.00,\"minTotalRestInTwentyFourHours\":10.00,\"minContRestInTwentyFourHours\":6.00,\"checkOpa90\":false,\"opa90MaxWorkInTwentyFourHours\":15.00,\"opa90MaxWorkInSeventyTwoHours\":36.00}";
    // As PriteTec.Core's DbObjectsMocker regime "IMO STCW 2010".
    public const string Stcw = "{\"minTotalRestInSevenDays\":77.00,\"minTotalRestInTwentyFourHours\":10.00,\"minContRestInTwentyFourHours\":6.00,\"checkOpa90\":false,\"opa90MaxWorkInTwentyFourHours\":15.00,\"opa90MaxWorkInSeventyTwoHours\":36.00,\"checkZenlelinException\":true,\"zenlelinExceptionMinRest\":10.00}";
    /// <summary>
    /// Only a 12h limit on work in 24 hours, besides the OPA 90 values that are switched off.
    /// </summary>
    public const string Uslw8104 = "{\"maxTotalWorkInTwentyFourHours\":12.00,\"checkOpa90\":false,\"opa90MaxWorkInTwentyFourHours\":15.00,\"opa90MaxWorkInSeventyTwoHours\":36.00}";

    /// <summary>
    /// A single open-ended regime with id 3, active from three months before Day; tests that need
    /// several regimes build their own.
    /// </summary>
    public static Regime[] Regimes(TestBasis testBasis, RegimeBasis basis, string configuration) =>
        [new Regime(3, testBasis, basis, configuration, Day.AddMonths(-3), null)];

    // One value per 15 minutes from `from`: 1 = work, 0 = rest.
    public static int[] Hours(DateTimeOffset from, int days, Func<DateTimeOffset, bool> work) =>
        Enumerable.Range(0, days * 24 * IntervalsPerHour).Select(i => work(from.AddMinutes(15 * i)) ? 1 : 0).ToArray();

    /// <summary>
    /// Half-open, so Between(t, 06:00, 21:00) covers exactly 15 hours.
    /// </summary>
    public static bool Between(DateTimeOffset t, DateTimeOffset from, DateTimeOffset to) => t >= from && t < to;

    // Every day: rest 00-06, work 06-10, rest 10-12, work 12-16, rest 16-18, work 18-24 (10h rest in three periods).
    public static bool ThreeRestPeriods(DateTimeOffset t) =>
        t.Hour is >= 6 and < 10 or >= 12 and < 16 or >= 18;

    /// <summary>
    /// Reads EndDateTime.Value, so each non-conformity passed in must have an end.
    /// </summary>
    public static (DateTimeOffset, DateTimeOffset)[] Ranges(NonConformity[] ncs) =>
        ncs.Select(n => (n.DateRange.StartDateTime, n.DateRange.EndDateTime.Value)).ToArray();

    /// <summary>
    /// The last 96 entries of the eight-day array are Day itself.
    /// </summary>
    public static Task<NonComplianceInfo> Check(Regime[] regimes, Func<DateTimeOffset, bool> work) =>
        new ComplianceEngine(IntervalsPerHour, regimes).CheckForConformity(Day, Hours(Day.AddDays(-7), 8, work));
}

public class EngineTests
{
    private static readonly DateTimeOffset Day = Engines.Day;

    [Fact]
    public async Task Mlc_day_of_15h_work_is_over_max_total_work_24_from_the_15th_hour()
    {
        // Work from 06:00 to 21:00, 15 hours, on every day of the input.
        var info = await Engines.Check(Engines.Regimes(TestBasis.MLC, RegimeBasis.Rest, Engines.Mlc),
            t => Engines.Between(t, Day.AddHours(6), Day.AddHours(21)));

        var nc = Assert.Single(info.MaxTotalWork24NonConformities);
        Assert.Equal(NonConformityType.MaxTotalWork24, nc.NonConformityType);
        // The 14h limit is reached at 20:00 (06:00 + 14h), so the breach is the 15th hour,
        // 20:00-21:00.
        Assert.Equal((Day.AddHours(20), Day.AddHours(21)), (nc.DateRange.StartDateTime, nc.DateRange.EndDateTime.Value));
        Assert.True(nc.Fatal);
        // The 9h from 21:00 to 06:00 is one unbroken rest, above the 6h continuous minimum.
        Assert.Empty(info.MinContinuousRest24NonConformities);
        Assert.Empty(info.MaxTotalWork2Periods24NonConformities);
        Assert.Empty(info.MaxTotalWork7NonConformities);
    }

    [Fact]
    public async Task Stcw_day_with_rest_in_three_periods_gives_zenlelin_candidates()
    {
        var info = await Engines.Check(Engines.Regimes(TestBasis.STCW, RegimeBasis.Work, Engines.Stcw), Engines.ThreeRestPeriods);

        (DateTimeOffset, DateTimeOffset)[] workPeriods =
            [(Day.AddHours(6), Day.AddHours(10)), (Day.AddHours(12), Day.AddHours(16)), (Day.AddHours(18), Day.AddHours(24))];
        // The three work periods are reported as both two-period daily and weekly rest candidates.
        Assert.Equal(workPeriods, Engines.Ranges(info.MinTotalRest2Periods24NonConformities));
        Assert.Equal(workPeriods, Engines.Ranges(info.MinTotalRest7NonConformities));
        Assert.All(info.MinTotalRest2Periods24NonConformities.Concat(info.MinTotalRest7NonConformities),
            nc => Assert.True(nc.ZenlelinExceptionCandidate && nc.Fatal));
        Assert.Empty(info.MinContinuousRest24NonConformities);
        // Rest totals 10h (6h + 2h + 2h) with a longest period of 6h, so neither the total nor the
        // continuous minimum is breached.
        Assert.Empty(info.MinTotalRest24NonConformities);
    }

    [Fact]
    public async Task Uslw8104_day_of_15h_work_is_over_max_total_work_24_from_the_13th_hour()
    {
        var info = await Engines.Check(Engines.Regimes(TestBasis.USLW8104, RegimeBasis.Rest, Engines.Uslw8104),
            t => Engines.Between(t, Day.AddHours(6), Day.AddHours(21)));

        // 12h of work is reached at 18:00, so the breach runs from 18:00 to 21:00.
        Assert.Equal([(Day.AddHours(18), Day.AddHours(21))], Engines.Ranges(info.MaxTotalWork24NonConformities));
        Assert.Equal(NonConformityType.MaxTotalWork24, info.MaxTotalWork24NonConformities[0].NonConformityType);
    }

    [Fact]
    public async Task Zenlelin_regrades_a_first_exception_day_as_not_fatal()
    {
        var info = await Engines.Check(Engines.Regimes(TestBasis.STCW, RegimeBasis.Work, Engines.Stcw), Engines.ThreeRestPeriods);

        // With no earlier exceptions and no weekly flags, the first exception day is allowed.
        var regraded = await new ZenlelinComplianceEngine(Engines.IntervalsPerHour).CheckForConformity(Day,
            info.MinTotalRest2Periods24NonConformities, info.MinTotalRest7NonConformities, [], []);

        // All three daily candidates come back, each regraded.
        Assert.Equal(3, regraded.MinTotalRest2Periods24NonConformities.Length);
        Assert.All(regraded.MinTotalRest2Periods24NonConformities, nc => Assert.False(nc.Fatal));
        Assert.All(regraded.MinTotalRest7NonConformities, nc => Assert.True(!nc.Fatal && nc.MinTotalSevenDayException));
    }

    [Fact]
    public async Task Prediction_after_10h_of_work_puts_the_next_non_conformity_at_the_15th_hour()
    {
        // 16:00, after ten hours of work since 06:00; the earlier days are all rest.
        var now = Day.AddHours(16);
        var week = Engines.Hours(now.AddDays(-7), 7, t => Engines.Between(t, Day.AddHours(6), now)).ToList();

        var next = await new PredictionEngine(Engines.IntervalsPerHour, Engines.Regimes(TestBasis.MLC, RegimeBasis.Rest, Engines.Mlc))
            .CheckForNextNonConformity(now, week, [], []);

        // With 10h done, the 14h limit falls four hours later, at 20:00.
        Assert.Equal(Day.AddHours(20), next);
    }

    [Fact]
    public async Task Prediction_after_15h_of_work_puts_conformity_back_when_the_24h_window_holds_14h()
    {
        var now = Day.AddHours(21);
        // Fifteen hours of work from 06:00 up to now at 21:00.
        var week = Engines.Hours(now.AddDays(-7), 7, t => Engines.Between(t, Day.AddHours(6), now)).ToList();

        var next = await new PredictionEngine(Engines.IntervalsPerHour, Engines.Regimes(TestBasis.MLC, RegimeBasis.Rest, Engines.Mlc))
            .CheckForNextConformity(now, week, [], []);

        // At 07:00 tomorrow the 24h window starts 07:00 today and holds 07:00-21:00, exactly 14h,
        // so conformity returns.
        Assert.Equal(Day.AddDays(1).AddHours(7), next);
    }
}
