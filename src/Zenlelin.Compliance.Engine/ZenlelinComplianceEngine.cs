using System;
using System.Linq;
using System.Threading.Tasks;
using Compliance.Core.Models;
using Zenlelin.Compliance.Core.Tests;

namespace Zenlelin.Compliance.Engine
{
    /// <summary>
    /// The easiest way to create a compliance engine to test non conformities for Zenlelin exceptions.
    /// If an intervals per hour is 2, half hour tracking is assumed.
    /// </summary>
    public class ZenlelinComplianceEngine
    {
        /// <summary>
        /// At least 1, enforced by the constructor. With 2, a day has 48 intervals and a week 336.
        /// </summary>
        private readonly int _intervalsPerHour;

        /// <summary>
        /// Checks the provided <see cref="NonConformity"/>s for compliance under the Zenlelin exemption rules for the provided <see cref="DateTimeOffset"/>.
        /// </summary>
        /// <param name="testDate">The UTC datetime that minimum total rest in 24 hours was tested, should have minute, second and milliseconds set to 0.</param>
        /// <param name="minTotalRest2Periods24">An array of minimum total rest in two periods in 24 hours non conformities that occur within the 24 hours starting at the testDate.</param>
        /// <param name="minTotalRest7">An array of minimum total rest in seven days non conformities that occur within the 24 hours starting at the testDate.</param>
        /// <param name="previousMinTotalRest2Periods24">An array of minimum total rest in two periods in 24 hours non conformities that occur within the six days prior to the testDate that will aid in
        /// determining exception compliance.</param>
        /// <param name="weeklyZenlelinExceptionCache">A cache containing bit representations of when zenlelin was used for the week prior to the testDate.</param>
        /// <returns> A <see cref="NonComplianceInfo"/> object with either fatal or exception information populated in the non conformities.</returns>
        public async Task<NonComplianceInfo> CheckForConformity(DateTimeOffset testDate, NonConformity[] minTotalRest2Periods24, NonConformity[] minTotalRest7,
            NonConformity[] previousMinTotalRest2Periods24, bool[] weeklyZenlelinExceptionCache)
        {
            //Parameter checking
            if (testDate.Hour != 0 || testDate.Minute != 0 || testDate.Second != 0)
            {
                throw new ArgumentException($"Expected testDate to be a UTC date without the time component but found ${testDate}.", nameof(testDate));
            }
            // DateTimeOffset equality compares the instant, so an entry on the same midnight in
            // another offset still passes.
            if (minTotalRest2Periods24.Any(n => n.OccurredOn != testDate || n.NonConformityType != NonConformityType.MinTotalRest2Periods24))
            {
                throw new ArgumentException("MinTotalRest2Periods24 should only contain minimum total rest in two periods in twenty four hours non-conformities " +
                    "that occur on the day being tested.", nameof(minTotalRest2Periods24));
            }
            if (minTotalRest7.Any(n => n.OccurredOn != testDate || n.NonConformityType != NonConformityType.MinTotalRest7))
            {
                throw new ArgumentException("MinTotalRest7 should only contain minimum total rest in seven days non-conformities " +
                    "that occur on the day being tested.", nameof(minTotalRest7));
            }

            // Earlier entries must fall in [testDate - 7 days, testDate); the test date itself is
            // excluded.
            var testWeek = testDate.AddDays(-7);
            if (previousMinTotalRest2Periods24.Any(n => n.OccurredOn < testWeek || n.OccurredOn >= testDate || n.NonConformityType != NonConformityType.MinTotalRest2Periods24))
            {
                throw new ArgumentException("PreviousMinTotalRest2Periods24 should only contain minimum total rest in two periods in twenty four hours non-conformities " +
                    "that occurred on the seven days prior to the date being tested.", nameof(previousMinTotalRest2Periods24));
            }

            //Build arrays representing each week that will be passed into the async tests. This avoids setting up the entire history of NonConformities to map into an array.
            //Note: Intended to be GC friendly by limiting allocation loops to a single method.
            var dailyCandidates = minTotalRest2Periods24.Where(n => n.ZenlelinExceptionCandidate);
            // dailyCandidates is a deferred query: Any and the loop below each run the filter
            // again over the array.
            if (dailyCandidates.Any())
            {
                // Fatal earlier entries are left out. Today's candidates are appended after the
                // week, so today's intervals follow the week's. CheckForDailyCompliance adds a
                // week of intervals to its indexes to match.
                var previousNCList = ComplianceHelper.BuildNonConformingHours(testWeek, previousMinTotalRest2Periods24.Where(n => !n.Fatal), _intervalsPerHour, 7).ToList();
                previousNCList.AddRange(ComplianceHelper.BuildNonConformingHours(testDate, dailyCandidates, _intervalsPerHour, 1));

                foreach (var nc in dailyCandidates)
                {
                    // Candidates are checked one after another, each against its own copy of the
                    // same combined list. One candidate's result is not fed into the next.
                    nc.Fatal = !await CheckForDailyCompliance(testDate, nc, previousNCList.ToArray());
                }
            }

            var weeklyCandidates = minTotalRest7.Where(n => n.ZenlelinExceptionCandidate);
            if (weeklyCandidates.Any())
            {
                // One weekly result covers every weekly candidate of the day.
                var isCompliant = await CheckForWeeklyCompliance(weeklyZenlelinExceptionCache);

                foreach (var nc in weeklyCandidates)
                {
                    // Fatal and the exception flag are always set as opposites.
                    nc.Fatal = !isCompliant;
                    nc.MinTotalSevenDayException = isCompliant;
                }
            }

            // The input arrays are returned as given, with the candidates' flags changed in place.
            // Entries that are not candidates are untouched.
            return new NonComplianceInfo(testDate) { MinTotalRest2Periods24NonConformities = minTotalRest2Periods24, MinTotalRest7NonConformities = minTotalRest7 };
        }

        /// <summary>
        /// Performs Zenlelin exception test and returns whether non conformity is compliant or fatal.
        /// Returns true if non conformity complies.
        /// </summary>
        /// <param name="testDate">The testing date, note the testDate should be in UTC with no time components.</param>
        /// <param name="testNonConformity">A non conformity that is a zenlelin exception candidate.</param>
        /// <param name="previousZenlelinUsage">An int[] representing whether zenlelin was used during each hour in the previous week.</param>
        /// <returns>Returns true if the non conformity is compliant via zenlelin exception rules, false if the non conformity was fatal.</returns>
        private async Task<bool> CheckForDailyCompliance(DateTimeOffset testDate, NonConformity testNonConformity, int[] previousZenlelinUsage)
        {
            //Size the arrays to whatever is greater. The test needs to contain 24 hours prior to the non conforming period.
            var numberOfIntervalsInADay = 24 * _intervalsPerHour;
            var numberOfIntervalsInAWeek = 168 * _intervalsPerHour;

            //Build start and end indexes of the non conforming period relative to the week prior to the date being tested.
            var startIndex = ComplianceHelper.IndexFromDateTime(testDate, testNonConformity.DateRange.StartDateTime, _intervalsPerHour) + numberOfIntervalsInAWeek;
            // EndDateTime must be set. Calling .Value on a null end throws
            // InvalidOperationException.
            var endIndex = ComplianceHelper.IndexFromDateTime(testDate, testNonConformity.DateRange.EndDateTime.Value, _intervalsPerHour) + numberOfIntervalsInAWeek;
            // Entries from endIndex on are never copied and stay 0.
            var res = new int[previousZenlelinUsage.Length];

            var previousValue = 0;
            // This is the latest index of the run of 1s being read. It is null between runs.
            int? framesBefore = null;
            for (var i = endIndex - 1; i >= 0; i--)
            {
                res[i] = previousZenlelinUsage[i];
                if (previousValue == 1 && previousZenlelinUsage[i] != previousValue)
                {
                    // Reading backwards, a run of 1s has just ended, so the walk jumps to a day
                    // minus one interval before the run's latest index. Example with 2 intervals
                    // per hour: a run ending at 400 resumes at 400 - 47 = 353. Skipped entries,
                    // and the landing entry itself, stay 0 in res.
                    i = framesBefore.Value - (numberOfIntervalsInADay - 1);
                    framesBefore = null;
                }
                // A jump can land before index 0, which ends the walk.
                if (i < 0)
                {
                    break;
                }

                previousValue = previousZenlelinUsage[i];
                if (previousValue == 1 && framesBefore == null)
                {
                    framesBefore = i;
                }
            }

            var test = new DailyZenlelinExceptionTest(_intervalsPerHour);
            // The test runs on the thread pool.
            return await Task.Run(() => test.Calculate(startIndex, endIndex, res));
        }

        /// <summary>
        /// Performs Zenlelin exception test and returns whether non conformity is compliant or fatal.
        /// Returns true if non conformity complies.
        /// </summary>
        /// <param name="weeklyZenlelinExceptionCache">A cache containing bit representations of when zenlelin was used.</param>
        /// <returns>Returns true if the non conformity is compliant via zenlelin exception rules, false if the non conformity was fatal.</returns>
        private async Task<bool> CheckForWeeklyCompliance(bool[] weeklyZenlelinExceptionCache)
        {
            //Return true for a special case of having no previous zenlelin used.
            if (!weeklyZenlelinExceptionCache.Any())
            {
                // The test itself would also give true for an empty array.
                return true;
            }

            var test = new WeeklyZenlelinExceptionTest();
            return await Task.Run(() => test.Calculate(weeklyZenlelinExceptionCache));
        }

        /// <summary>
        /// Initalizes new instance of the ZenlelinComplianceEngine class.
        /// </summary>
        /// <param name="intervalsPerHour">The number of intervals the days and weeks will be divided up into.</param>
        public ZenlelinComplianceEngine(int intervalsPerHour)
        {
            // Zero or less would make every day and week zero intervals long.
            if (intervalsPerHour < 1)
            {
                throw new ArgumentException($"Expected intervals per hour to be greater than 0, but found {intervalsPerHour}.", nameof(intervalsPerHour));
            }

            _intervalsPerHour = intervalsPerHour;
        }
    }
}
