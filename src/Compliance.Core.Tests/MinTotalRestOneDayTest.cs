/*
 * Flags a one-day window whose total count of rest entries is below an hour limit scaled to
 * intervals; the conflict and exception checks always return false.
 */
using Compliance.Core.Interfaces;
using Compliance.Core.Models;

namespace Compliance.Core.Tests;

public class MinTotalRestOneDayTest : ITestInterface
{
    private readonly double _checkValue;

    public NonConformityType NonConformityType => NonConformityType.MinTotalRest24;
    public int Days => 1;
    public int IntervalsPerHour { get; }

    public bool Calculate(int[] hours)
    {
        // Rest entries are counted wherever they fall, so several short runs can meet the limit
        // together.
        return TestHelper.BasisTotal(hours, RegimeBasis.Rest) < _checkValue * IntervalsPerHour;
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

    public MinTotalRestOneDayTest(double checkVal, int intervalsPerHour)
    {
        _checkValue = checkVal;
        IntervalsPerHour = intervalsPerHour;
    }
}
