/*
 * Runs rest-hour compliance checks for a seafarer's timelines. It derives work timings from the
 * Timeline helpers, takes the regime for the date from the seafarer service, and hands both to the
 * compliance client. The client calls report any exception to App Center and then fall back to an
 * empty list or DateTime.MaxValue instead of throwing. RestCheck and its helper work locally on
 * quarter-hour intervals. They measure rest up to the rounded current time in hours, over the last
 * 24 hours and the last 7 days.
 */
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Core.Clients;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Compliance.Core.Models;

namespace PriteTec.Core.Services
{
    public class ComplianceService : IComplianceService
    {
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly IAppCenterReporterService _appCenterReporterService;
        private readonly ISeafarerService _seafarerService;
        private readonly IComplianceClient _complianceClient;

        public ComplianceService(
            IDateTimeProviderService dateTimeProviderService,
            IAppCenterReporterService appCenterReporterService,
            ISeafarerService seafarerService,
            IComplianceClient complianceClient)
        {
            _dateTimeProviderService = dateTimeProviderService;
            _appCenterReporterService = appCenterReporterService;
            _seafarerService = seafarerService;
            _complianceClient = complianceClient;
        }

        /// <summary>
        /// A missing timeline for date makes First throw. That is caught below, reported, and an
        /// empty list is returned.
        /// </summary>
        public async Task<List<NC>> CheckForConformity(DateTime date, List<Timeline> allTimelines)
        {
            try
            {
                var timelineToCheck = allTimelines.First(t => t.Date == date);

                // The bounds keep the seven days before date: for day D, D-7 through D-1 are
                // included and D itself is excluded.
                var periodTimelines = allTimelines
                                      .Where(t => t.Date > date.AddDays(-8) && t.Date <= date.AddDays(-1)) //Any times less than 1 week before the current timeline, excluding past timelines in the previous week
                                      .ToList();

                var regimes = new[] { _seafarerService.GetRegime(date).ToEngineRegime() };
                var workSegmentsAggregation = timelineToCheck.GetComplianceWorkTimings(periodTimelines); //Not used with CheckForNextConformity, which uses prediction method

                var nonComplianceInfo = await _complianceClient.CheckForConformity(date,
                                                                                    workSegmentsAggregation,
                                                                                    regimes);

                var ncs = nonComplianceInfo.ToNCs(); //Map to NC models

                // The Zenlelin re-check runs only when there is at least one non-conformity and
                // the regime for date is a Zenlelin exception.
                if (ncs.Any() && _seafarerService.GetRegime(date).IsZenlelinException())
                {
                    //Edge case where there's a non-compliance, need to run additional checks to see if Zenlelin Exception will absolve it
                    var previous24hTimelines = allTimelines.GetPreviousMinTotalRest2Periods24(date);
                    var weeklyZenlelinExceptions = allTimelines.GetWeeklyZenlelinExceptionCache();
                    var nextNcInfo = await _complianceClient.CheckForNextConformityZenlelin(date,
                                                                                          nonComplianceInfo.MinTotalRest2Periods24NonConformities,
                                                                                          nonComplianceInfo.MinTotalRest7NonConformities,
                                                                                          previous24hTimelines,
                                                                                          weeklyZenlelinExceptions);

                    // Only the two minimum-total-rest results are replaced with the re-check's
                    // answer. Every other part of nonComplianceInfo is kept before it is mapped to
                    // NC models again.
                    nonComplianceInfo.MinTotalRest2Periods24NonConformities = nextNcInfo.MinTotalRest2Periods24NonConformities;
                    nonComplianceInfo.MinTotalRest7NonConformities = nextNcInfo.MinTotalRest7NonConformities;
                    ncs = nonComplianceInfo.ToNCs();
                }

                return ncs;
            }
            catch (Exception e)
            {
                _appCenterReporterService.ReportException(e);
                return new List<NC>();
            }
        }


        /// <summary>
        /// Prediction starts from the caller's checkFrom. On any failure, the error is reported and
        /// DateTime.MaxValue is returned.
        /// </summary>
        public async Task<DateTime> CheckForNextNonConformity(List<Timeline> timelines, DateTime checkFrom)
        {
            try
            {
                var allWorkSegmentsAggregation = timelines.GetPredictionWorkTimings(checkFrom);
                var previous24hTimelines = timelines.GetPreviousMinTotalRest2Periods24(checkFrom);
                var weeklyZenlelinExceptions = timelines.GetWeeklyZenlelinExceptionCache();
                var regimes = new[] { _seafarerService.GetRegime(checkFrom).ToEngineRegime() };


                return await _complianceClient.CheckForNextNonConformity(checkFrom, allWorkSegmentsAggregation, previous24hTimelines, weeklyZenlelinExceptions, regimes);
            }
            catch (Exception e)
            {
                _appCenterReporterService.ReportException(e);
                return DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Same pipeline as CheckForNextNonConformity, but anchored at the provider's rounded
        /// current time instead of a given start.
        /// </summary>
        public async Task<DateTime> CheckForNextConformity(List<Timeline> timelines)
        {
            try
            {
                var now = _dateTimeProviderService.NowRounded;


                var allWorkSegmentsAggregation = timelines.GetPredictionWorkTimings(now);

                var previous24hTimelines = timelines.GetPreviousMinTotalRest2Periods24(now);
                var weeklyZenlelinExceptions = timelines.GetWeeklyZenlelinExceptionCache();
                var regimes = new[] { _seafarerService.GetRegime(now).ToEngineRegime() };

                return await _complianceClient.CheckForNextConformity(now, allWorkSegmentsAggregation, previous24hTimelines, weeklyZenlelinExceptions, regimes);
            }
            catch (Exception e)
            {
                _appCenterReporterService.ReportException(e);
                return DateTime.MaxValue;
            }
        }

        /// <summary>
        /// lastweekTimings is read as quarter-hour intervals, with 96 per day, that run to the end
        /// of the current day. Trailing intervals after now are dropped: at 10:00 the result is
        /// 600/15 = 40, so the last 96-40 = 56 intervals are skipped. The 96 intervals before that
        /// form the last 24 hours, and the 672 before it form the last 7 days. A negative Skip
        /// count skips nothing.
        /// </summary>
        public RestCheckResults RestCheck(Timeline timeline ,List<Timeline> previous7Timelines)
        {
            var regime = _seafarerService.GetRegime(timeline.Date);
            var lastweekTimings = timeline.GetComplianceWorkTimings(previous7Timelines);

            var intervalsIn24h = 96;
            var intervalsInPast24h = intervalsIn24h - (int)_dateTimeProviderService.NowRounded.TimeOfDay.TotalMinutes / 15;
            var totalInterval = lastweekTimings.Count() - intervalsInPast24h;

            var startIn24h = totalInterval - intervalsIn24h;
            var last24hTimings = lastweekTimings.Skip(startIn24h).Take(intervalsIn24h).ToList();

            var startIn7d = totalInterval - (intervalsIn24h * 7);
            var last7dTimings = lastweekTimings.Skip(startIn7d).Take(intervalsIn24h * 7);

            var restCheck24h = GetIntervalLenghtFor24hChecks(intervalsIn24h, last24hTimings, regime.IsZenlelinException());
            // Every interval whose value is 0 counts toward 7-day rest.
            var restCheck7d = last7dTimings.Count(t => t == 0);

            // Dividing by 4 turns quarter-hour counts into hours, for example 40 intervals give
            // 10.0.
            return new RestCheckResults
                   {
                       RestCheck24h = restCheck24h / 4d,
                       RestCheck7d = restCheck7d / 4d
                   };
        }

        /// <summary>
        /// Splits the first intervalsIn24h entries into runs of consecutive zeros, then sums the
        /// longest two runs, or the longest three for a Zenlelin exception. Runs of 24, 16 and 8
        /// give 40 normally and 48 with the exception. The list must have at least intervalsIn24h
        /// entries.
        /// </summary>
        double GetIntervalLenghtFor24hChecks(int intervalsIn24h, List<int> last24hTimings, bool isZenlelinException)
        {
            List<int> intervalsLasting = new List<int>();

            int i = 0, startIndex;

            while (i < intervalsIn24h)
            {
                startIndex = i;
                if (last24hTimings[startIndex] == 0)
                {
                    // Extends the zero run until a non-zero value appears. i is left on that
                    // value, which the outer else then steps past.
                    for (i = startIndex + 1; i < intervalsIn24h; i++)
                    {
                        if (last24hTimings[startIndex] != last24hTimings[i])
                        {
                            intervalsLasting.Add(i - startIndex);
                            startIndex = i;
                            break;
                        }
                    }

                    // A run that reaches the end never hits the break, so it is recorded here. A
                    // lone zero at the last index counts as a run of 1.
                    if (i == intervalsIn24h)
                    {
                        intervalsLasting.Add(i - startIndex);
                        startIndex = i;
                    }
                }
                else i++;
            }

            var increments = intervalsLasting.OrderByDescending(x => x).Take(isZenlelinException ? 3 : 2);

            return increments.Sum();
        }
    }
}
