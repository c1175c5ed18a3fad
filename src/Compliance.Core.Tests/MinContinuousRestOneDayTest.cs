/*
 * Flags a one-day window whose longest unbroken run of rest entries is shorter than an hour limit
 * scaled to intervals; the conflict and exception checks always return false.
 */
using Compliance.Core.Interfaces;
using Compliance.Core.Models;

namespace Compliance.Core.Tests;

public class MinContinuousRestOneDayTest : ITestInterface
{
    private readonly double _checkValue;

    public NonConformityType NonConformityType => NonConformityType.MinContinuousRest24;
    public int Days => 1;
    public int IntervalsPerHour { get; }

    public bool Calculate(int[] hours)
    {
        // Only the single longest run counts, and a day with no rest gives 0. Example: checkVal 6
        // at 4 per hour needs a run of 24.
        return TestHelper.LongestRestPeriodLength(hours) < _checkValue * IntervalsPerHour;
    }

    public bool CheckForConflicting(int index)
    {
        return false;
    }

    public bool CheckForZenlelinExceptionCandidate(int[] hours)
    {
        return false;
    }

    public bool CheckForZenlelinCompliance(int[] previousDailyZenlelinUsage, bool[] previousWeeklyZenlelinUsage)
    {
        return false;
    }

    public MinContinuousRestOneDayTest(double checkVal, int intervalsPerHour)
    {
        _checkValue = checkVal;
        IntervalsPerHour = intervalsPerHour;
    }
}
