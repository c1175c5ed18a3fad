/*
 * Counting helpers for the rule classes, all built on GroupCollectionByNumber, which turns an
 * array of codes into the lengths of its unbroken runs of one code. The callers compare those
 * lengths or totals with hour limits scaled to intervals.
 */
using System.Collections.Generic;
using System.Linq;
using Compliance.Core.Models;

namespace Compliance.Core.Tests;
public class TestHelper
{
    public static int BasisTotal(int[] hours, RegimeBasis basis)
    {
        return hours.Count(h => h == (int)basis);
    }

    public static int LongestRestPeriodLength(int[] hours)
    {
        var grouped = GroupCollectionByNumber(hours, (int)RegimeBasis.Rest);
        if (!grouped.Any()) return 0;

        // The result is the largest run length, or 0 when no rest entry exists.
        return grouped.OrderByDescending(h => h).First();
    }

    public static int SumOfLongestPeriods(int[] hours, RegimeBasis basis, int numberOfPeriods)
    {
        var grouped = GroupCollectionByNumber(hours, (int)basis);
        if (!grouped.Any()) return 0;

        // When there are fewer runs than numberOfPeriods, Take returns all of them, so the sum
        // covers every run.
        return grouped.OrderByDescending(h => h).Take(numberOfPeriods).Sum();
    }

    public static int NumberOfPeriodsEqualOrGreaterThanOneHour(int[] hours, RegimeBasis basis, int intervalsPerHour)
    {
        var grouped = GroupCollectionByNumber(hours, (int)basis);
        if (!grouped.Any()) return 0;

        var count = 0;
        foreach (var item in grouped)
        {
            //Less than one hour
            if (item < intervalsPerHour)
                continue;

            // Example at 4 per hour: runs [5, 3, 4] give a count of 2.
            count++;
        }

        return count;
    }

    /// <summary>
    /// The run lengths are returned in array order, and a run that reaches the end of the array is
    /// still added. Example: num 1 over [1,1,0,1] gives [2,1].
    /// </summary>
    public static ICollection<int> GroupCollectionByNumber(int[] collection, int num)
    {
        var list = new List<int>();

        var count = 0;
        foreach (var item in collection)
        {
            if (item == num)
            {
                count++;
            }
            else if (count > 0)
            {
                list.Add(count);
                count = 0;
            }
        }

        if (count > 0)
            list.Add(count);

        return list;
    }
}
