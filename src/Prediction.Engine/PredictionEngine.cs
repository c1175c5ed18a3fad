/*
 * Predicts when a crew member's record of intervals will next fail or pass compliance tests under
 * whichever regime is active at a given moment. The constructor checks the interval rate and the
 * regimes once, and both public methods rely on that. Each method builds a week-long array of
 * intervals and moves it forward one interval at a time, up to one day. After each step,
 * ComplianceCheck runs the tests for the regime's basis in parallel. The step at which the result
 * first changes is turned back into a date and time. An exception from any test signals failure.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Compliance.Core.Interfaces;
using Compliance.Core.Models;
using Compliance.Core.Tests;
using Newtonsoft.Json;
using Prediction.Engine.Exceptions;

namespace Prediction.Engine
{
    public class PredictionEngine
    {
        /// <summary>
        /// Sets the length of every array used here. For example, 4 intervals per hour gives a
        /// 96-entry day and a 672-entry week.
        /// </summary>
        private readonly int _intervalsPerHour;
        /// <summary>
        /// These regimes have already been checked to have no overlapping date ranges and to have
        /// configurations that match their test basis, so each instant resolves to at most one
        /// regime.
        /// </summary>
        private readonly Regime[] _regimes;

        public PredictionEngine(int intervalsPerHour, Regime[] regimes)
        {
            // Zero or a negative value would make every array length here zero or negative, so it
            // is rejected up front.
            if (intervalsPerHour < 1)
                throw new ArgumentException($"Expected intervals per hour to be greater than 0, but found {intervalsPerHour}.", nameof(intervalsPerHour));

            if (regimes.Length < 1)
                throw new ArgumentException($"Expected at least one regime, but found none.", nameof(regimes));

            // Compares every unordered pair once, because j starts at i + 1. The configuration
            // check for each regime sits inside the same outer loop.
            for (var i = 0; i < regimes.Length; i++)
            {
                var regime = regimes[i];
				
                for (var j = i + 1; j < regimes.Length; j++)
                {
                    var checkRegime = regimes[j];

                    // Two half-open ranges overlap when each one starts before the other ends. A
                    // null end is treated as open-ended by using MaxValue. Ranges that only touch
                    // do not overlap, for example one ending exactly where the next starts.
                    if (regime.DateRange.StartDateTime < (checkRegime.DateRange.EndDateTime ?? DateTimeOffset.MaxValue) &&
                        checkRegime.DateRange.StartDateTime < (regime.DateRange.EndDateTime ?? DateTimeOffset.MaxValue))
                        throw new ArgumentException(
                            $"Overlapping dates on received regimes: [Regime 1: {regime.DateRange.StartDateTime.ToString("d", CultureInfo.InvariantCulture)}-{regime.DateRange.EndDateTime?.ToString("d", CultureInfo.InvariantCulture) ?? "NULL"}]" +
                            $" and[Regime 2: {checkRegime.DateRange.StartDateTime.ToString("d", CultureInfo.InvariantCulture)}-{checkRegime.DateRange.EndDateTime?.ToString("d", CultureInfo.InvariantCulture) ?? "NULL"}].",
                            nameof(regimes));
                }
				
                if (!PredictionHelper.ValidateRegimeConfiguration(regime.TestBasis, regime.TestConfiguration))
                    throw new ArgumentException($"Regime '{regime.Id}' test configuration does not match expected schema for test basis '{regime.TestBasis}'.", nameof(regimes));
            }

            _intervalsPerHour = intervalsPerHour;
            _regimes = regimes;
        }

        public async Task<DateTimeOffset> CheckForNextNonConformity(DateTimeOffset currentDateTime,
            List<int> sevenDayHours,
            NonConformity[] previousMinTotalRest2Periods24,
            bool[] weeklyZenlelinExceptionCache)
        {
            // The incoming array must cover exactly one week of intervals, for example 7 × 24 × 2
            // = 336 when there are 2 intervals per hour.
            var intervalsPerWeek = 7 * (24 * _intervalsPerHour);

            if (sevenDayHours.Count != intervalsPerWeek) throw new ArgumentException($"Expected length {intervalsPerWeek} but found {sevenDayHours.Count}.", nameof(sevenDayHours));

            var twentyFourHourIndex = _intervalsPerHour * 24;
            var predictionTestRunner = new PredictionTestRunner();
            var activeRegime = PredictionHelper.GetActiveRegime(currentDateTime, _regimes);
            // The regime's configuration JSON is parsed as dynamic. Its fields are read by name
            // and cast in the basis-specific check methods below.
            var regimeConfiguration = JsonConvert.DeserializeObject<dynamic>(activeRegime.TestConfiguration);
			
            List<int> previousDailyZenlelinUsage = null;
            // Zenlelin usage history is tracked only for STCW regimes whose configuration turns on
            // the exception check. Otherwise it stays null, and the tests run without it.
            if (activeRegime.TestBasis == TestBasis.STCW && (bool) regimeConfiguration.checkZenlelinException)
            {
                var previousWeekStart = currentDateTime.AddDays(-7);
                // Builds the prior week's record of non-fatal non-conformities, at the same
                // interval rate as the week array, so the two can be shifted in step.
                previousDailyZenlelinUsage = PredictionHelper.BuildNonConformingHours(previousWeekStart, previousMinTotalRest2Periods24.Where(n => !n.Fatal), _intervalsPerHour, 7).ToList();
            }

            int i;
            // Runs at most one day of steps. If no check fails, the loop ends with i equal to
            // twentyFourHourIndex, and the result is one day after currentDateTime.
            for (i = 0; i < twentyFourHourIndex; i++)
            {
                // The caller's list is changed in place. Each step drops the oldest interval and
                // appends a 1, so the window always keeps its full week length.
                sevenDayHours.RemoveAt(0);
                sevenDayHours.Add(1);

                if (previousDailyZenlelinUsage != null)
                {
                    // Shifts the usage history in step with the week array. It appends 0, so every
                    // newly added interval carries no recorded usage.
                    previousDailyZenlelinUsage.RemoveAt(0);
                    previousDailyZenlelinUsage.Add(0);
                }

                var checkResult = await ComplianceCheck(predictionTestRunner,
                    sevenDayHours.ToArray(),
                    activeRegime.TestBasis,
                    activeRegime.Basis,
                    regimeConfiguration,
                    previousDailyZenlelinUsage?.ToArray(),
                    weeklyZenlelinExceptionCache);

                // Stops at the first failing step. The break happens at counter k after k + 1
                // shifts. For example, if the first shift fails, the loop stops at k = 0.
                if (!checkResult) break;
            }

            // A failure on the very first step would give index 0. It is reported as index 1, so
            // the returned time is always at least one interval after currentDateTime.
            return PredictionHelper.DateTimeFromIndex(currentDateTime, i == 0 ? 1 : i, _intervalsPerHour);
        }

        public async Task<DateTimeOffset> CheckForNextConformity(DateTimeOffset currentDateTime,
            List<int> sevenDayHours,
            NonConformity[] previousMinTotalRest2Periods24,
            bool[] weeklyZenlelinExceptionCache)
        {
            var intervalsPerWeek = 7 * (24 * _intervalsPerHour);

            if (sevenDayHours.Count != intervalsPerWeek) 
                throw new ArgumentException(
                    $"Expected length {intervalsPerWeek} but found {sevenDayHours.Count}.", nameof(sevenDayHours));

            var twentyFourHourIndex = _intervalsPerHour * 24;
            var predictionTestRunner = new PredictionTestRunner();
            var activeRegime = PredictionHelper.GetActiveRegime(currentDateTime, _regimes);
            var regimeConfiguration = JsonConvert.DeserializeObject<dynamic>(activeRegime.TestConfiguration);
			
            List<int> previousDailyZenlelinUsage = null;
            if (activeRegime.TestBasis == TestBasis.STCW && (bool) regimeConfiguration.checkZenlelinException)
            {
                var previousWeekStart = currentDateTime.AddDays(-7);
                previousDailyZenlelinUsage = PredictionHelper
                    .BuildNonConformingHours(previousWeekStart, 
                        previousMinTotalRest2Periods24
                            .Where(n => !n.Fatal), _intervalsPerHour, 7)
                    .ToList();
            }

            int i;
            // Starts the counter at 1, so the index passed on below equals the number of shifts
            // made when the loop stops. If nothing passes, it allows at most twentyFourHourIndex −
            // 1 shifts.
            for (i = 1; i < twentyFourHourIndex; i++)
            {
                sevenDayHours.RemoveAt(0);
                // Appends 0 where the other method appends 1, then steps forward until the checks
                // first pass.
                sevenDayHours.Add(0);

                if (previousDailyZenlelinUsage != null)
                {
                    previousDailyZenlelinUsage.RemoveAt(0);
                    previousDailyZenlelinUsage.Add(0);
                }

                var checkResult = await ComplianceCheck(predictionTestRunner,
                    sevenDayHours.ToArray(),
                    activeRegime.TestBasis,
                    activeRegime.Basis,
                    regimeConfiguration,
                    previousDailyZenlelinUsage?.ToArray(),
                    weeklyZenlelinExceptionCache);

                // Stops at the first step where every test passes.
                if (checkResult) break;
            }

            return PredictionHelper.DateTimeFromIndex(currentDateTime, i, _intervalsPerHour);
        }

        private async Task<bool> ComplianceCheck(PredictionTestRunner predictionTestRunner, 
            int[] sevenDayHours, 
            TestBasis testBasis, 
            RegimeBasis regimeBasis,
            dynamic regimeConfiguration, 
            int[] previousDailyZenlelinUsage,
            bool[] previousWeeklyZenlelinExceptionUsage)
        {
            // Takes the last day of intervals from the end of the week array. This is a copy, so
            // the one-day tests see only the most recent 24 hours.
            var twentyFourHourArr = sevenDayHours[^(_intervalsPerHour * 24)..];

            // The check methods below only add tasks to this bag and do not await them. All of
            // them are awaited together further down.
            var tasks = new ConcurrentBag<Task>();

            switch (testBasis)
            {
                case TestBasis.MLC:
                    CheckForMLCBasisCompliance(
                        predictionTestRunner,
                        sevenDayHours,
                        regimeBasis,
                        regimeConfiguration,
                        twentyFourHourArr,
                        tasks);
                    break;
                case TestBasis.STCW:
                    CheckForSTCWBasisCompliance(
                        predictionTestRunner,
                        sevenDayHours,
                        regimeConfiguration,
                        previousDailyZenlelinUsage,
                        previousWeeklyZenlelinExceptionUsage,
                        twentyFourHourArr,
                        tasks);
                    break;
                case TestBasis.USLW8104:
                    CheckForUSLW8104BasisCompliance(
                        predictionTestRunner,
                        regimeConfiguration,
                        twentyFourHourArr,
                        tasks);
                    break;
                default:
                    // A test basis not handled above cannot be checked, so it raises an error
                    // rather than passing silently.
                    throw new InvalidEnumArgumentException();
            }

            try
            {
                // Any test that finds a violation throws a NonConformingException. When that is
                // the exception rethrown here, it becomes a false result. Other exceptions
                // propagate to the caller.
                await Task.WhenAll(tasks.ToArray());
            }
            catch (NonConformingException)
            {
                return false;
            }

            return true;
        }

        private void CheckForMLCBasisCompliance(PredictionTestRunner predictionTestRunner, 
            int[] sevenDayHours,
            RegimeBasis regimeBasis,
            dynamic regimeConfiguration,
            int[] twentyFourHourArr,
            ConcurrentBag<Task> tasks)
        {

            // A Work basis runs minimum-rest tests. Every other basis runs maximum-work tests
            // instead. Both sets include the continuous-rest test and the two-period test.
            if (regimeBasis == RegimeBasis.Work)
            {
                tasks.Add(predictionTestRunner.Run(twentyFourHourArr,
                    new MinContinuousRestOneDayTest((double) regimeConfiguration.minContRestInTwentyFourHours, _intervalsPerHour)));

                tasks.Add(predictionTestRunner.Run(twentyFourHourArr,
                    new MinTotalRestOneDayTest((double) regimeConfiguration.minTotalRestInTwentyFourHours, _intervalsPerHour)));

                tasks.Add(predictionTestRunner.Run(twentyFourHourArr,
                    new MinTotalRestTwoPeriodOneDayTest((double) regimeConfiguration.minTotalRestInTwentyFourHours, null, _intervalsPerHour)));

                // The seven-day test gets the full week array, while the other tests get only the
                // last day.
                tasks.Add(predictionTestRunner.Run(sevenDayHours,
                    new MinTotalRestSevenDayTest((double) regimeConfiguration.minTotalRestInSevenDays, _intervalsPerHour)));
            }
            else
            {
                tasks.Add(predictionTestRunner.Run(twentyFourHourArr,
                    new MinContinuousRestOneDayTest((double) regimeConfiguration.minContRestInTwentyFourHours, _intervalsPerHour)));

                tasks.Add(predictionTestRunner.Run(twentyFourHourArr,
                    new MaxTotalWorkOneDayTest((double) regimeConfiguration.maxTotalWorkInTwentyFourHours, _intervalsPerHour)));

                // The two-period test reads its threshold from minTotalRestInTwentyFourHours, as
                // the other branch does.
                tasks.Add(predictionTestRunner.Run(twentyFourHourArr,
                    new MinTotalRestTwoPeriodOneDayTest((double) regimeConfiguration.minTotalRestInTwentyFourHours, null, _intervalsPerHour)));

                tasks.Add(predictionTestRunner.Run(sevenDayHours,
                    new MaxTotalWorkSevenDayTest((double) regimeConfiguration.maxTotalWorkInSevenDays, _intervalsPerHour)));
            }
        }

        private void CheckForSTCWBasisCompliance(PredictionTestRunner predictionTestRunner, 
            int[] sevenDayHours,
            dynamic regimeConfiguration,
            int[] previousDailyZenlelinUsage,
            bool[] previousWeeklyZenlelinExceptionUsage,
            int[] twentyFourHourArr,
            ConcurrentBag<Task> tasks)
        {
            // Every STCW test receives the exception flag and both usage histories. The daily
            // usage array is null when the exception check is off.
            tasks.Add(predictionTestRunner.Run(twentyFourHourArr,
                (bool) regimeConfiguration.checkZenlelinException,
                previousDailyZenlelinUsage,
                previousWeeklyZenlelinExceptionUsage,
                new MinContinuousRestOneDayTest((double) regimeConfiguration.minContRestInTwentyFourHours, _intervalsPerHour)));
            
            tasks.Add(predictionTestRunner.Run(twentyFourHourArr,
                (bool) regimeConfiguration.checkZenlelinException,
                previousDailyZenlelinUsage,
                previousWeeklyZenlelinExceptionUsage,
                new MinTotalRestOneDayTest((double) regimeConfiguration.minTotalRestInTwentyFourHours,
                    _intervalsPerHour)));

            // Along with the normal threshold, the two-period test gets the lower
            // zenlelinExceptionMinRest value as a second, exception-specific threshold.
            tasks.Add(predictionTestRunner.Run(twentyFourHourArr,
                (bool) regimeConfiguration.checkZenlelinException,
                previousDailyZenlelinUsage,
                previousWeeklyZenlelinExceptionUsage,
                new MinTotalRestTwoPeriodOneDayTest((double) regimeConfiguration.minTotalRestInTwentyFourHours,
                    (double) regimeConfiguration.zenlelinExceptionMinRest, 
                    null,
                    _intervalsPerHour)));

            // The weekly exception threshold is the daily exception minimum times seven. For
            // example, a daily value of 6 gives 42 for the week.
            double zenlelinExceptionWeeklyMinRest = (double) regimeConfiguration.zenlelinExceptionMinRest * 7;

            tasks.Add(predictionTestRunner.Run(sevenDayHours, 
                (bool) regimeConfiguration.checkZenlelinException,
                previousDailyZenlelinUsage,
                previousWeeklyZenlelinExceptionUsage,
                new MinTotalRestSevenDayTest((double)regimeConfiguration.minTotalRestInSevenDays, 
                    zenlelinExceptionWeeklyMinRest, 
                    _intervalsPerHour)));
        }

        private void CheckForUSLW8104BasisCompliance(PredictionTestRunner predictionTestRunner, 
            dynamic regimeConfiguration,
            int[] twentyFourHourArr,
            ConcurrentBag<Task> tasks)
        {
            // Only one test applies under this basis: maximum total work over the last day. The
            // seven-day array is not used here.
            tasks.Add(predictionTestRunner.Run(twentyFourHourArr,
                new MaxTotalWorkOneDayTest((double) regimeConfiguration.maxTotalWorkInTwentyFourHours,
                    _intervalsPerHour)));
        }
    }
}
