/*
 * Checks whether the 0/1 interval flags ending at endIndex, covering one week plus the span back
 * to startIndex, contain at most two separate runs of 1s.
 */
using System;

namespace Zenlelin.Compliance.Core.Tests
{
    public class DailyZenlelinExceptionTest
    {
        private readonly int _intervalsPerHour;

        public DailyZenlelinExceptionTest(int intervalsPerHour)
        {
            _intervalsPerHour = intervalsPerHour;
        }

        public bool Calculate(int startIndex, int endIndex, int[] previousZenlelinUsage)
        {
            // this will return an array of (7 * 24 measurements per hour)  values.
            int numberOfPreviousDateIntervals = 7 * 24 * _intervalsPerHour;
            var length = endIndex - startIndex;
            // With 4 intervals per hour, start 996 and end 1000 take elements 325..999; a negative
            // start throws.
            var previousDateSubArray = previousZenlelinUsage[
                (endIndex - numberOfPreviousDateIntervals - (length-1))..endIndex];
            var totalSequences = 0;
            var index = 0;
            while (index<previousDateSubArray.Length && index>= 0)
            {
                var dateSequenceNumber = previousDateSubArray[index];

                if (dateSequenceNumber == 1)
                {
                    totalSequences++;
                }
                // Jumps to the next opposite value, so each run of 1s counts once; -1 ends the
                // loop.
                index = Array.IndexOf(previousDateSubArray, 1 - dateSequenceNumber, index);
            }
            return totalSequences<=2 ;
        }
    }
}
