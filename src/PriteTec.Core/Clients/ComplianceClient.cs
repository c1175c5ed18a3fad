/*
 * Wraps three rule engines behind one client and builds a fresh engine on every call, so no engine
 * state carries over from one call to the next. Regime checks and predictions use the caller's
 * regimes. The Zenlelin check uses only the non-conformity arrays and the exception cache passed
 * in. Prediction results are cut down to their DateTime before they are returned.
 */
using Compliance.Core.Models;
using Compliance.Engine;
using Zenlelin.Compliance.Engine;
using Prediction.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PriteTec.Core.Clients
{
    public class ComplianceClient : IComplianceClient
    {
        /// <summary>
        /// Four intervals per hour is passed to every engine constructed here, so changing it
        /// changes the resolution of every check and prediction together.
        /// </summary>
        private const int _intervalsPerHour = 4;

        /// <summary>
        /// The hours list is copied to an array because the engine takes an array; the caller's
        /// list is left untouched.
        /// </summary>
        public async Task<NonComplianceInfo> CheckForConformity(DateTime date, List<int> hours, Regime[] regimes) => await new ComplianceEngine(_intervalsPerHour, regimes).CheckForConformity(date, hours.ToArray());

        public async Task<NonComplianceInfo> CheckForNextConformityZenlelin(DateTime date, NonConformity[] minTotalRest2Periods24, NonConformity[] minTotalRest7, NonConformity[] previousMinTotalRest2Periods24, bool[] weeklyZenlelinExceptionCache) => await new ZenlelinComplianceEngine(_intervalsPerHour).CheckForConformity(date, minTotalRest2Periods24, minTotalRest7, previousMinTotalRest2Periods24, weeklyZenlelinExceptionCache);

        /// <summary>
        /// Only the DateTime of the engine's prediction result is kept; any other members of that
        /// result are dropped here.
        /// </summary>
        public async Task<DateTime> CheckForNextConformity(DateTime currentDateTime, List<int> sevenDayHours, NonConformity[] previousMinTotalRest2Periods24, bool[] weeklyZenlelinExceptionCache, Regime[] regimes) => (await new PredictionEngine(_intervalsPerHour, regimes).CheckForNextConformity(currentDateTime, sevenDayHours, previousMinTotalRest2Periods24, weeklyZenlelinExceptionCache)).DateTime;

        /// <summary>
        /// Same shape as CheckForNextConformity, but asks the engine for the next point of
        /// non-conformity instead.
        /// </summary>
        public async Task<DateTime> CheckForNextNonConformity(DateTime currentDateTime, List<int> sevenDayHours, NonConformity[] previousMinTotalRest2Periods24, bool[] weeklyZenlelinExceptionCache, Regime[] regimes) => (await new PredictionEngine(_intervalsPerHour, regimes).CheckForNextNonConformity(currentDateTime, sevenDayHours, previousMinTotalRest2Periods24, weeklyZenlelinExceptionCache)).DateTime;
    }
}
