/*
 * Checks which regime lists and inputs ComplianceEngine and PredictionEngine refuse, and how
 * ZenlelinComplianceEngine grades a repeated daily exception. Regimes and interval arrays come
 * from the Engines helpers at four intervals per hour, so one day is 96 entries and eight days are
 * 768. Bad setups throw ArgumentException from a constructor or from CheckForConformity; a day
 * outside the regimes' span throws OverlappingRegimeException.
 */
using System;
using System.Threading.Tasks;
using Compliance.Core.Models;
using Compliance.Engine;
using Compliance.Engine.Exceptions;
using Xunit;
using Zenlelin.Compliance.Engine;

namespace PriteTec.Engines.UnitTests;

public class EngineRuleTests
{
    private static readonly DateTimeOffset Day = Engines.Day;

    [Fact]
    public async Task Compliance_check_refuses_bad_regimes_and_input()
    {
        var mlc = Engines.Regimes(TestBasis.MLC, RegimeBasis.Rest, Engines.Mlc);
        var engine = new ComplianceEngine(Engines.IntervalsPerHour, mlc);
        // Eight days of rest intervals, the input length that is accepted; the seven-day array
        // below is refused.
        var eightDays = new int[8 * 24 * Engines.IntervalsPerHour];

        // An empty regime list and the same regime listed twice are both refused when the engine
        // is built.
        Assert.Throws<ArgumentException>(() => new ComplianceEngine(Engines.IntervalsPerHour, []));
        Assert.Throws<ArgumentException>(() => new ComplianceEngine(Engines.IntervalsPerHour, [mlc[0], mlc[0]]));
        // An open-ended regime holds a later bounded one: both engines refuse the pair.
        Regime[] nested = [mlc[0], new Regime(4, TestBasis.MLC, RegimeBasis.Rest, Engines.Mlc, Day, Day.AddMonths(1))];
        Assert.Throws<ArgumentException>(() => new ComplianceEngine(Engines.IntervalsPerHour, nested));
        Assert.Throws<ArgumentException>(() => new Prediction.Engine.PredictionEngine(Engines.IntervalsPerHour, nested));
        // An STCW test basis with a Work regime basis and the Mlc configuration is refused as
        // well.
        Assert.Throws<ArgumentException>(() => new ComplianceEngine(Engines.IntervalsPerHour, Engines.Regimes(TestBasis.STCW, RegimeBasis.Work, Engines.Mlc)));
        await Assert.ThrowsAsync<ArgumentException>(() => engine.CheckForConformity(Day, new int[7 * 24 * Engines.IntervalsPerHour]));
        // Checking one hour after Day with the same eight-day input is refused.
        await Assert.ThrowsAsync<ArgumentException>(() => engine.CheckForConformity(Day.AddHours(1), eightDays));
        // A year back falls before the regime's start three months before Day, and raises
        // OverlappingRegimeException rather than ArgumentException.
        await Assert.ThrowsAsync<OverlappingRegimeException>(() => engine.CheckForConformity(Day.AddYears(-1), eightDays));
    }

    [Fact]
    public async Task Compliance_check_uses_the_regime_active_on_the_day()
    {
        Regime[] regimes =
        [
            new Regime(1, TestBasis.MLC, RegimeBasis.Rest, Engines.Mlc, Day.AddMonths(-3), Day),
            new Regime(2, TestBasis.USLW8104, RegimeBasis.Rest, Engines.Uslw8104, Day, null),
        ];
        // One regime ends where the next starts, in whichever order they come.
        var engine = new ComplianceEngine(Engines.IntervalsPerHour, [regimes[1], regimes[0]]);
        // Thirteen hours of work a day: under the Mlc 14h daily limit but over the Uslw8104 12h
        // limit.
        Func<DateTimeOffset, bool> thirteenHours = t => t.Hour is >= 6 and < 19;

        // The input starts seven days before the checked day and runs eight days, so it ends with
        // that day; the day before Day still falls under the MLC regime.
        var underMlc = await engine.CheckForConformity(Day.AddDays(-1), Engines.Hours(Day.AddDays(-8), 8, thirteenHours));
        var underUslw = await engine.CheckForConformity(Day, Engines.Hours(Day.AddDays(-7), 8, thirteenHours));

        Assert.Empty(underMlc.MaxTotalWork24NonConformities);
        // Under USLW8104 the whole 06:00-19:00 block on Day is reported as one range.
        Assert.Equal([(Day.AddHours(6), Day.AddHours(19))], Engines.Ranges(underUslw.MaxTotalWork24NonConformities));
    }

    [Fact]
    public async Task Mlc_11h_every_day_breaks_the_72h_week_not_the_14h_day()
    {
        var info = await Engines.Check(Engines.Regimes(TestBasis.MLC, RegimeBasis.Rest, Engines.Mlc), t => t.Hour is >= 8 and < 19);

        Assert.Empty(info.MaxTotalWork24NonConformities);
        var nc = Assert.Single(info.MaxTotalWork7NonConformities);
        Assert.Equal((NonConformityType.MaxTotalWork7, Day.AddHours(8), Day.AddHours(19)),
            (nc.NonConformityType, nc.DateRange.StartDateTime, nc.DateRange.EndDateTime.Value));
    }

    [Theory]
    [InlineData(new[] { 2 }, false)]
    [InlineData(new[] { 2, 4 }, true)]
    public async Task Zenlelin_daily_exception_is_fatal_on_a_third_day_within_seven(int[] daysBack, bool fatal)
    {
        // Earlier exception days, d days back, each a MinTotalRest2Periods24 from 06:00 to 10:00
        // whose first boolean is false.
        var previous = Array.ConvertAll(daysBack, d => new NonConformity(Day.AddDays(-d), NonConformityType.MinTotalRest2Periods24,
            Day.AddDays(-d).AddHours(6), Day.AddDays(-d).AddHours(10), false, true));
        var today = new NonConformity(Day, NonConformityType.MinTotalRest2Periods24, Day.AddHours(6), Day.AddHours(10), true, true);

        // Only today's daily candidate and the earlier daily exceptions are passed; both weekly
        // lists are empty.
        await new ZenlelinComplianceEngine(Engines.IntervalsPerHour).CheckForConformity(Day, [today], [], previous, []);

        // One earlier day within seven leaves today non-fatal, while two earlier days make today
        // the third and fatal.
        Assert.Equal(fatal, today.Fatal);
    }
}
