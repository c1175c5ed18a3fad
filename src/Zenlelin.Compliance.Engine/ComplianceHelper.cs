using System;
using System.Collections.Generic;
using Compliance.Core.Models;

namespace Zenlelin.Compliance.Engine
{
    /// <summary>
    /// General helper class that helps calculate common information used to make compliance checking calculations.
    /// </summary>
    public class ComplianceHelper
    {
        /// <summary>
        /// Calculates the index within a series of intervals from <paramref name="baseDate"/> until <paramref name="datetime"/>.
        /// </summary>
        /// <param name="baseDate">The start date of the series of intervals. Index 0.</param>
        /// <param name="datetime">The specified point in time to calculate the index for.</param>
        /// <param name="intervalsPerHour">The number of intervals per hour. Default of 2 indicates half hour intervals.</param>
        /// <returns></returns>
        public static int IndexFromDateTime(DateTimeOffset baseDate, DateTimeOffset datetime, int intervalsPerHour)
        {
            // The cast binds to TotalMinutes, so minutes are truncated before the integer
            // division. For example, 1h45m at 2 per hour gives 105 / 30 = 3. intervalsPerHour of 0
            // or above 60 divides by zero.
            return (int)(datetime - baseDate).TotalMinutes / (60 / intervalsPerHour);
        }

        /// <summary>
        /// Builds an array of bits (1s or 0s) representing intervals that are non conforming using a set of non conformities.
        /// </summary>
        /// <param name="baseDate">The start date of the array. Index 0.</param>
        /// <param name="ncs">The list of non conformities.</param>
        /// <param name="intervalsPerHour">The number of intervals per hour. Default of 2 indicates half hour intervals.</param>
        /// <param name="noOfDays">The number of days the result should represent.</param>
        /// <returns></returns>
        public static int[] BuildNonConformingHours(DateTimeOffset baseDate, IEnumerable<NonConformity> ncs, int intervalsPerHour, int noOfDays)
        {
            // One slot per interval, e.g. 2 * 24 * 7 = 336 for a week.
            var res = new int[intervalsPerHour * 24 * noOfDays];
            foreach (var nc in ncs)
            {
                var index = IndexFromDateTime(baseDate, nc.DateRange.StartDateTime, intervalsPerHour);
                // The end interval is exclusive, and a null EndDateTime throws. An index outside
                // the array throws.
                while (index < IndexFromDateTime(baseDate, nc.DateRange.EndDateTime.Value, intervalsPerHour))
                {
                    res[index] = 1;
                    index++;
                }
            }
            return res;
        }
    }
}
