/*
 * Flags a day whose two longest rest runs together fall below an hour limit. With the
 * four-argument constructor, it also lets a day with three or more rest runs of at least an hour
 * qualify for an exception. The exception is allowed only if the daily history holds no more than
 * two separate runs of use.
 */
using System;
using Compliance.Core.Interfaces;
using Compliance.Core.Models;

namespace Compliance.Core.Tests;

public class MinTotalRestTwoPeriodOneDayTest : ITestInterface
{
    private readonly double _checkValue;
    private readonly double? _checkValueForDailyZenlelinException;
    /// <summary>
    /// Per-index flags; CheckForConflicting reports an entry equal to 1 and throws
    /// IndexOutOfRangeException for an index outside the array.
    /// </summary>
    private readonly int[] _checkHours;

    public NonConformityType NonConformityType => NonConformityType.MinTotalRest2Periods24;
    public int Days => 1;
    public int IntervalsPerHour { get; }

    public bool Calculate(int[] hours)
    {
        // With only one rest run, that run alone is summed; with none, the sum is 0.
        return TestHelper.SumOfLongestPeriods(hours, RegimeBasis.Rest, 2) < _checkValue * IntervalsPerHour;
    }

    public bool CheckForConflicting(int index)
    {
        return _checkHours[index] == 1;
    }

    public bool CheckForZenlelinExceptionCandidate(int[] hours)
    {
        if (!_checkValueForDailyZenlelinException.HasValue) return false;
        // Example at 4 per hour: runs of 8, 6 and 4 give three runs of at least an hour, and a sum
        // of 18 meets a threshold of 4 hours (16).
        return TestHelper.NumberOfPeriodsEqualOrGreaterThanOneHour(hours, RegimeBasis.Rest, IntervalsPerHour) > 2 && TestHelper.SumOfLongestPeriods(hours, RegimeBasis.Rest, 3) >= _checkValueForDailyZenlelinException * IntervalsPerHour;
    }

    public bool CheckForZenlelinCompliance(int[] previousDailyZenlelinUsage, bool[] previousWeeklyZenlelinUsage)
    {
        var index = 0;
        var totalExceptionCount = 0;
        // Each step jumps to the next entry with the opposite value, so the loop counts runs of 1
        // rather than single entries. IndexOf returns -1 when no change follows, which ends the
        // loop. Example: [1,1,0,1,0,1] holds three runs, so it returns false.
        while (index < previousDailyZenlelinUsage.Length && index >= 0)
        {
            var value = previousDailyZenlelinUsage[index];
            if (value == 1) totalExceptionCount++;
            index = Array.IndexOf(previousDailyZenlelinUsage, 1 - value, index);
        }

        return totalExceptionCount <= 2;
    }

    public MinTotalRestTwoPeriodOneDayTest(double checkVal, int[] checkHours, int intervalsPerHour)
    {
        _checkValue = checkVal;
        _checkHours = checkHours;
        IntervalsPerHour = intervalsPerHour;
    }

    public MinTotalRestTwoPeriodOneDayTest(double checkVal, double checkValForDailyZenlelinException, int[] checkHours, int intervalsPerHour)
    {
        _checkValue = checkVal;
        _checkValueForDailyZenlelinException = checkValForDailyZenlelinException;
        _checkHours = checkHours;
        IntervalsPerHour = intervalsPerHour;
    }
}
