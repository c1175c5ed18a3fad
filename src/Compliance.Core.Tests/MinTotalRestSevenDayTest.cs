/*
 * Flags a seven-day window whose total rest entries fall below an hour limit, and, when given a
 * second threshold, judges whether a short week may use an exception.
 * CheckForZenlelinExceptionCandidate tells whether the week still reaches the exception threshold.
 * CheckForZenlelinCompliance then decides from the per-week history of earlier exception use
 * whether one more use is allowed.
 */
using System;
using System.Linq;
using Compliance.Core.Interfaces;
using Compliance.Core.Models;

namespace Compliance.Core.Tests;

public class MinTotalRestSevenDayTest : ITestInterface
{
    private readonly double _checkValue;
    /// <summary>
    /// This stays null unless the three-argument constructor is used, and while it is null the
    /// candidate check returns false.
    /// </summary>
    private readonly double? _checkValueForWeeklyZenlelinException;

    public NonConformityType NonConformityType => NonConformityType.MinTotalRest7;
    public int Days => 7;
    public int IntervalsPerHour { get; }

    public bool Calculate(int[] hours)
    {
        return TestHelper.BasisTotal(hours, RegimeBasis.Rest) < _checkValue * IntervalsPerHour;
    }

    public bool CheckForConflicting(int index)
    {
        return false;
    }


    public bool CheckForZenlelinExceptionCandidate(int[] hours)
    {
        if (!_checkValueForWeeklyZenlelinException.HasValue) return false;
        return TestHelper.BasisTotal(hours, RegimeBasis.Rest) >= _checkValueForWeeklyZenlelinException * IntervalsPerHour;
    }

    public bool CheckForZenlelinCompliance(int[] previousDailyZenlelinUsage, bool[] previousWeeklyZenlelinUsage)
    {
        if (!previousWeeklyZenlelinUsage.Any())
            return true;

        // At most the last three weeks are examined, and two uses among them refuse another.
        // Example: [true, false, true] returns false.
        var previousSectionWeeklyZenlelinUsage = previousWeeklyZenlelinUsage[Math.Max(0, previousWeeklyZenlelinUsage.Length - 3)..];
        var previousExceptionUsage = previousSectionWeeklyZenlelinUsage.Where(m => m).Count();

        if (previousExceptionUsage >= 2)
            return false;

        var prevRestSectionCount = 0;
        var prevExceptionSectionCount = 0;

        //Iterate backwards, find non-exception sections
        for (int i = previousWeeklyZenlelinUsage.Length - 1; i >= 0; i--)
        {
            // Walking back from the newest week, leading false entries count as rest weeks. The
            // run of true entries before them counts as exception weeks, and the first false after
            // that run stops the walk.
            if (previousWeeklyZenlelinUsage[i])
            {
                prevExceptionSectionCount++;
                continue;
            }

            if (prevExceptionSectionCount == 0)
            {
                prevRestSectionCount++;
                continue;
            }

            break;
        }

        // The trailing rest weeks must number at least twice the exception run before them.
        // Example: [false, true, false] gives 1 and 1, so it returns false, while [true, false,
        // false] gives 2 and 1 and passes. When the newest week used the exception, rest is 0 and
        // this test is skipped.
        if (prevRestSectionCount > 0 && prevRestSectionCount < (2 * prevExceptionSectionCount))
        {
            return false;
        }

        return true;
    }

    public MinTotalRestSevenDayTest(double checkVal, int intervalsPerHour)
    {
        _checkValue = checkVal;
        IntervalsPerHour = intervalsPerHour;
    }

    public MinTotalRestSevenDayTest(double checkVal, double checkValForWeeklyZenlelinException, int intervalsPerHour)
    {
        _checkValue = checkVal;
        _checkValueForWeeklyZenlelinException = checkValForWeeklyZenlelinException;
        IntervalsPerHour = intervalsPerHour;
    }
}
