/*
 * Slides a multi-day window across an interval array one slot at a time and turns consecutive
 * slots where a compliance test fails into non-conformity time ranges. Run moves the work onto the
 * thread pool; Calc calls CalcForIndex once per slot of the first day, passing the open range's
 * start and exception-candidate flag by reference, then closes any range still open. Times are
 * offsets from the constructor's test date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Compliance.Core.Interfaces;
using Compliance.Core.Models;


namespace Compliance.Engine
{
    public class ComplianceTestRunner
    {
        private readonly DateTimeOffset _testDate;

        public async Task<NonConformity[]> Run(int[] hours, ITestInterface complianceTest)
        {
            return await Task.Run(() => Calc(hours, complianceTest));
        }

        private NonConformity[] Calc(int[] hours, ITestInterface complianceTest)
        {
            var localNcs = new List<NonConformity>();

            int maxIndices = complianceTest.IntervalsPerHour * 24;
            // The window spans the test's full Days; since i runs to maxIndices, hours needs at
            // least maxIndices + arrayLength entries, e.g. 4 per hour over 7 days needs 96 + 672 =
            // 768.
            int arrayLength = maxIndices * complianceTest.Days;

            DateTimeOffset? outsideStart = null;
            bool outsideZenlelinExceptionCandidate = false;

            for (int i = 1; i <= (maxIndices); i++)
            {
                CalcForIndex(hours, complianceTest, arrayLength, ref outsideStart, ref outsideZenlelinExceptionCandidate, i, ref localNcs);
            }

            if (outsideStart != null)
            {
                // A range still open after the last slot ends at maxIndices, the end of the day.
                NonConformity nc = new NonConformity(_testDate, complianceTest.NonConformityType, outsideStart.Value,
                    ComplianceHelper.DateTimeFromIndex(_testDate, maxIndices, complianceTest.IntervalsPerHour), true, outsideZenlelinExceptionCandidate);
                localNcs.Add(nc);
            }

            return localNcs.ToArray();
        }

        private void CalcForIndex(int[] hours, ITestInterface complianceTest, int arrayLength, ref DateTimeOffset? outsideStart, ref bool outsideZenlelinExceptionCandidate, int i, ref List<NonConformity> localNcs)
        {
            // Window i covers hours[i] through hours[i + arrayLength - 1]; its last element is the
            // newest slot, while ranges are stamped with slot i - 1.
            var subHours = hours[i..(arrayLength + i)];

            // Windows without any work slot are ignored, and a conflicting slot stops a new range
            // from starting.
            if (!ComplianceHelper.CheckForHours(subHours, RegimeBasis.Work) || (outsideStart == null && complianceTest.CheckForConflicting(i - 1)))
            {
                return;
            }

            // An open range ends at a zero slot, a conflicting slot, or where the
            // exception-candidate status changes; in the last case the slot is still evaluated
            // below and may start a fresh range.
            if (subHours[^1] == 0 || complianceTest.CheckForConflicting(i-1) || outsideZenlelinExceptionCandidate != complianceTest.CheckForZenlelinExceptionCandidate(subHours))
            {
                if (outsideStart != null)
                {
                    NonConformity closeNc = new NonConformity(_testDate, complianceTest.NonConformityType, outsideStart.Value,
                        ComplianceHelper.DateTimeFromIndex(_testDate, i - 1, complianceTest.IntervalsPerHour), true,
                        outsideZenlelinExceptionCandidate);
                    localNcs.Add(closeNc);
                    outsideStart = null;
                    outsideZenlelinExceptionCandidate = false;
                }

                if (subHours[^1] == 0 || complianceTest.CheckForConflicting(i - 1))
                {
                    return;
                }
            }

            bool result = complianceTest.Calculate(subHours);
            if (result)
            {
                if (outsideStart == null)
                {
                    outsideStart = ComplianceHelper.DateTimeFromIndex(_testDate, i - 1, complianceTest.IntervalsPerHour);
                    outsideZenlelinExceptionCandidate = complianceTest.CheckForZenlelinExceptionCandidate(subHours);
                }
            }
            else
            {
                if (outsideStart != null)
                {
                    NonConformity closeNc = new NonConformity(_testDate, complianceTest.NonConformityType, outsideStart.Value,
                        ComplianceHelper.DateTimeFromIndex(_testDate, i - 1, complianceTest.IntervalsPerHour), true,
                        outsideZenlelinExceptionCandidate);
                    localNcs.Add(closeNc);
                    outsideStart = null;
                    outsideZenlelinExceptionCandidate = false;
                }
            }
        }

        public ComplianceTestRunner(DateTimeOffset testDate)
        {
            _testDate = testDate;
        }
    }
}
