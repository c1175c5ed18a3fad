/*
 * Checks eight days of interval records against the rest or work limits of the regime active on a
 * test date, and gathers every test's nonconformities into one NonComplianceInfo. The constructor
 * checks the interval resolution, rejects regimes whose date ranges overlap and validates each
 * regime's JSON configuration before storing them. CheckForConformity checks its inputs and picks
 * the regime. CheckForCompliance then dispatches on TestBasis to a basis method that parses the
 * configuration and runs tests through one shared ComplianceTestRunner. One-day tests see the last
 * 48 hours, seven-day tests the whole array, and two-period tests run only after the one-day
 * results they are built from.
 */
using Compliance.Core.Models;
using Compliance.Core.Tests;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Compliance.Engine
{
    public class ComplianceEngine
    {
        /// <summary>
        /// Number of samples per hour; every array size and slice length in this class is a
        /// multiple of it.
        /// </summary>
        private readonly int _intervalsPerHour;
        /// <summary>
        /// Regimes whose date ranges were checked pairwise not to overlap at construction.
        /// </summary>
        private readonly Regime[] _regimes;

        public async Task<NonComplianceInfo> CheckForConformity(DateTimeOffset testDate, int[] eightDayHours)
        {
            // The array must cover exactly eight days, e.g. 4 intervals per hour gives 8 * 24 * 4
            // = 768 elements.
            int expectedArrLength = 8 * 24 * _intervalsPerHour;
            if (eightDayHours.Length != expectedArrLength) throw new ArgumentException($"Expected length {expectedArrLength} but found {eightDayHours.Length}.", nameof(eightDayHours));
            // Rejects any testDate whose hour, minute or second is nonzero.
            if (testDate.Hour != 0 || testDate.Minute != 0 || testDate.Second != 0) throw new ArgumentException($"Expected testDate to be a UTC date without the time component but found {testDate.ToString("d", CultureInfo.InvariantCulture)}.", nameof(testDate));

            Regime regimeForDate = ComplianceHelper.GetActiveRegime(testDate, _regimes);
            return await CheckForCompliance(testDate, eightDayHours, _intervalsPerHour, regimeForDate);
        }

        private async Task<NonComplianceInfo> CheckForCompliance(DateTimeOffset testDate, int[] eightDayHours, int intervalsPerHour, Regime regime)
        {
            // Fresh result object per call; properties not set by the chosen basis keep their
            // defaults.
            NonComplianceInfo nonComplianceInfo = new NonComplianceInfo(testDate);
            ComplianceTestRunner compTestRunner = new ComplianceTestRunner(testDate);
            // Takes the last two days of the eight as a range, e.g. with 4 intervals per hour the
            // final 192 of 768 elements, starting at index 576.
            int[] twentyFourHourArr = eightDayHours[^(intervalsPerHour * 24 * 2)..];

            // Each basis fills a different subset of the result's properties; an unknown TestBasis
            // throws instead of returning an empty result.
            switch (regime.TestBasis)
            {
                case TestBasis.MLC:
                    await CheckForMLCBasisCompliance(testDate, eightDayHours, intervalsPerHour, regime, nonComplianceInfo, compTestRunner, twentyFourHourArr);
                    break;
                case TestBasis.STCW:
                    await CheckForSTCWBasisCompliance(testDate, eightDayHours, intervalsPerHour, regime, nonComplianceInfo, compTestRunner, twentyFourHourArr);
                    break;
                case TestBasis.USLW8104:
                    await CheckForUSLW8104BasisCompliance(intervalsPerHour, regime, nonComplianceInfo, compTestRunner, twentyFourHourArr);
                    break;
                default:
                    throw new InvalidEnumArgumentException();
            }

            return nonComplianceInfo;
        }

        private async Task CheckForMLCBasisCompliance(DateTimeOffset testDate, int[] eightDayHours, int intervalsPerHour, Regime regime, NonComplianceInfo nonComplianceInfo, ComplianceTestRunner compTestRunner, int[] twentyFourHourArr)
        {
            // Each (double) cast reads a member by name from the parsed JSON when it runs; the
            // constructor only admits configurations that pass
            // ComplianceHelper.ValidateRegimeConfiguration for their TestBasis.
            dynamic regimeConfiguration = JsonConvert.DeserializeObject(regime.TestConfiguration);
            // Work basis tests minimum rest; any other Basis value takes the else branch and tests
            // maximum work.
            if (regime.Basis == RegimeBasis.Work)
            {
                // The continuation runs only after both one-day rest tests finish; Unwrap plus
                // await makes the method wait for the inner two-period test too, so the seven-day
                // test starts last.
                await CheckForRestTwentyFourHourConformity(compTestRunner, twentyFourHourArr, intervalsPerHour, (double)regimeConfiguration.minContRestInTwentyFourHours, (double)regimeConfiguration.minTotalRestInTwentyFourHours)
                    .ContinueWith(async task =>
                    {
                        // Index 0 holds continuous-rest and index 1 total-rest results, matching
                        // the order CheckForRestTwentyFourHourConformity builds; if that task
                        // faulted, reading Result rethrows inside the continuation and the error
                        // surfaces through Unwrap.
                        NonConformity[] minContRest = task.Result[0];
                        NonConformity[] minTotalRest = task.Result[1];

                        nonComplianceInfo.MinContinuousRest24NonConformities = minContRest;
                        nonComplianceInfo.MinTotalRest24NonConformities = minTotalRest;

                        // Continuous-rest nonconformities come first, then total-rest ones;
                        // entries are not deduplicated before being passed on.
                        NonConformity[] combinedNCs = new NonConformity[minContRest.Length + minTotalRest.Length];
                        minContRest.CopyTo(combinedNCs, 0);
                        minTotalRest.CopyTo(combinedNCs, minContRest.Length);

                        // The int array built from the combined nonconformities is handed to the
                        // two-period test along with the total-rest limit.
                        int[] checkNCs = ComplianceHelper.BuildNonConformingHours(testDate, combinedNCs, intervalsPerHour);
                        nonComplianceInfo.MinTotalRest2Periods24NonConformities = await compTestRunner.Run(twentyFourHourArr, new MinTotalRestTwoPeriodOneDayTest((double)regimeConfiguration.minTotalRestInTwentyFourHours, checkNCs, intervalsPerHour));
                    }).Unwrap();
                nonComplianceInfo.MinTotalRest7NonConformities = await compTestRunner.Run(eightDayHours, new MinTotalRestSevenDayTest((double)regimeConfiguration.minTotalRestInSevenDays, intervalsPerHour));
            }
            else
            {
                // Continuous rest is still tested on the work basis, before the work tests.
                nonComplianceInfo.MinContinuousRest24NonConformities = await compTestRunner.Run(twentyFourHourArr, new MinContinuousRestOneDayTest((double)regimeConfiguration.minContRestInTwentyFourHours, intervalsPerHour));
                await CheckForWorkTwentyFourHourConformity(compTestRunner, twentyFourHourArr, intervalsPerHour, (double)regimeConfiguration.maxTotalWorkInTwentyFourHours).
                    ContinueWith(async task =>
                    {
                        NonConformity[] maxTotalWork = task.Result;
                        nonComplianceInfo.MaxTotalWork24NonConformities = maxTotalWork;

                        // Here the two-period test is fed only the maximum-work nonconformities,
                        // but is still given the minimum total rest limit.
                        int[] checkNCs = ComplianceHelper.BuildNonConformingHours(testDate, maxTotalWork, intervalsPerHour);
                        nonComplianceInfo.MaxTotalWork2Periods24NonConformities = await compTestRunner.Run(twentyFourHourArr, new MinTotalRestTwoPeriodOneDayTest((double)regimeConfiguration.minTotalRestInTwentyFourHours, checkNCs, intervalsPerHour));
                    }).Unwrap();
                // Seven-day maximum work uses the full eight-day array, not the 48-hour slice.
                nonComplianceInfo.MaxTotalWork7NonConformities = await compTestRunner.Run(eightDayHours, new MaxTotalWorkSevenDayTest((double)regimeConfiguration.maxTotalWorkInSevenDays, intervalsPerHour));
            }
        }

        /// <summary>
        /// Runs the same rest tests as the MLC Work branch regardless of Regime.Basis, but passes
        /// the extra zenlelinExceptionMinRest value to the two-period and seven-day tests.
        /// </summary>
        private async Task CheckForSTCWBasisCompliance(DateTimeOffset testDate, int[] eightDayHours, int intervalsPerHour, Regime regime, NonComplianceInfo nonComplianceInfo, ComplianceTestRunner compTestRunner, int[] twentyFourHourArr)
        {
            dynamic regimeConfiguration = JsonConvert.DeserializeObject(regime.TestConfiguration);
            await CheckForRestTwentyFourHourConformity(compTestRunner, twentyFourHourArr, intervalsPerHour, (double)regimeConfiguration.minContRestInTwentyFourHours, (double)regimeConfiguration.minTotalRestInTwentyFourHours)
                .ContinueWith(async task =>
                {
                    NonConformity[] minContRest = task.Result[0];
                    NonConformity[] minTotalRest = task.Result[1];

                    nonComplianceInfo.MinContinuousRest24NonConformities = minContRest;
                    nonComplianceInfo.MinTotalRest24NonConformities = minTotalRest;

                    NonConformity[] combinedNCs = new NonConformity[minContRest.Length + minTotalRest.Length];
                    minContRest.CopyTo(combinedNCs, 0);
                    minTotalRest.CopyTo(combinedNCs, minContRest.Length);

                    int[] checkNCs = ComplianceHelper.BuildNonConformingHours(testDate, combinedNCs, intervalsPerHour);
                    nonComplianceInfo.MinTotalRest2Periods24NonConformities = await compTestRunner.Run(twentyFourHourArr, new MinTotalRestTwoPeriodOneDayTest((double)regimeConfiguration.minTotalRestInTwentyFourHours, (double)regimeConfiguration.zenlelinExceptionMinRest, checkNCs, intervalsPerHour));
                }).Unwrap();
            // Scales the daily value to a week, e.g. a configured 6 gives 42.
            double weeklyZenlelinExceptionCandidateValue = ((double)regimeConfiguration.zenlelinExceptionMinRest) * 7;
            nonComplianceInfo.MinTotalRest7NonConformities = await compTestRunner.Run(eightDayHours, new MinTotalRestSevenDayTest((double)regimeConfiguration.minTotalRestInSevenDays, weeklyZenlelinExceptionCandidateValue, intervalsPerHour));
        }

        /// <summary>
        /// Runs a single test, maximum total work on the 48-hour slice, and needs no testDate or
        /// eight-day data.
        /// </summary>
        private async Task CheckForUSLW8104BasisCompliance(int intervalsPerHour, Regime regime, NonComplianceInfo nonComplianceInfo, ComplianceTestRunner compTestRunner, int[] twentyFourHourArr)
        {
            dynamic regimeConfiguration = JsonConvert.DeserializeObject(regime.TestConfiguration);
            nonComplianceInfo.MaxTotalWork24NonConformities = await compTestRunner.Run(twentyFourHourArr, new MaxTotalWorkOneDayTest((double)regimeConfiguration.maxTotalWorkInTwentyFourHours, intervalsPerHour));
        }

        /// <summary>
        /// Runs the continuous test and then the total test one after the other on the same runner
        /// and returns them as a two-element array; callers rely on this order.
        /// </summary>
        private async Task<NonConformity[][]> CheckForRestTwentyFourHourConformity(ComplianceTestRunner complianceTestRunner, int[] hours, int intervalsPerHour, double continuousCheckValue, double totalCheckValue)
        {
            NonConformity[] minContRest = await complianceTestRunner.Run(hours, new MinContinuousRestOneDayTest(continuousCheckValue, intervalsPerHour));
            NonConformity[] minTotalRest = await complianceTestRunner.Run(hours, new MinTotalRestOneDayTest(totalCheckValue, intervalsPerHour));

            return new NonConformity[][] { minContRest, minTotalRest };
        }

        /// <summary>
        /// Wraps the one-day maximum work test so the MLC non-work branch can attach its
        /// continuation to it.
        /// </summary>
        private async Task<NonConformity[]> CheckForWorkTwentyFourHourConformity(ComplianceTestRunner complianceTestRunner, int[] hours, int intervalsPerHour, double totalCheckValue)
        {
            return await complianceTestRunner.Run(hours, new MaxTotalWorkOneDayTest(totalCheckValue, intervalsPerHour));
        }

        public ComplianceEngine(int intervalsPerHour, Regime[] regimes)
        {
            // Zero or negative values would make every expected array length zero or negative, so
            // they are rejected.
            if(intervalsPerHour < 1) throw new ArgumentException($"Expected intervals per hour to be greater than 0, but found {intervalsPerHour}.", nameof(intervalsPerHour));
            if(regimes.Length < 1) throw new ArgumentException("Expected at least one regime, but found none.", nameof(regimes));

            // Compares each pair of regimes once, j starting after i, so n regimes need n(n-1)/2
            // checks.
            for (int i = 0; i < regimes.Length; i++)
            {
                var regime = regimes[i];
                for (int j = i + 1; j < regimes.Length; j++)
                {
                    var otherRegime = regimes[j];
                    // Half-open interval test with a null end treated as open-ended: a regime
                    // ending at instant T and another starting at T do not overlap, while two
                    // open-ended regimes with ordinary start dates always do.
                    if (regime.DateRange.StartDateTime < (otherRegime.DateRange.EndDateTime ?? DateTimeOffset.MaxValue) &&
                        otherRegime.DateRange.StartDateTime < (regime.DateRange.EndDateTime ?? DateTimeOffset.MaxValue))
                        throw new ArgumentException($"Overlapping dates on received regimes: [Regime 1: {regime.DateRange.StartDateTime.ToString("d", CultureInfo.InvariantCulture)}-{regime.DateRange.EndDateTime?.ToString("d", CultureInfo.InvariantCulture) ?? "NULL"}] and[Regime 2: {otherRegime.DateRange.StartDateTime.ToString("d", CultureInfo.InvariantCulture)}-{otherRegime.DateRange.EndDateTime?.ToString("d", CultureInfo.InvariantCulture) ?? "NULL"}].", nameof(regimes));
                }

                // Validated inside the outer loop so every regime, including the last one, has its
                // configuration checked.
                if(!ComplianceHelper.ValidateRegimeConfiguration(regime.TestBasis, regime.TestConfiguration)) throw new ArgumentException($"Regime '{regime.Id}' test configuration does not match expected schema for test basis '{regime.TestBasis}'.", nameof(regimes));
            }

            // Fields are assigned only after all checks pass, so a throwing constructor never
            // leaves a partly set engine.
            _intervalsPerHour = intervalsPerHour;
            _regimes = regimes;
        }
    }
}
