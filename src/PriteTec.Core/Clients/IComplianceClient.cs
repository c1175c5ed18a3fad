/*
 * Declares four asynchronous compliance checks built from dates, hour lists, NonConformity arrays,
 * a bool cache and Regime arrays. Two of them return a NonComplianceInfo and two return a
 * DateTime.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Compliance.Core.Models;

namespace PriteTec.Core.Clients
{
    public interface IComplianceClient
    {
        #region Methods

        Task<NonComplianceInfo> CheckForConformity(DateTime date, List<int> hours, Regime[] regimes);
        /// <summary>
        /// This is the only check with no Regime parameter, so its result can draw only on the
        /// date, the NonConformity arrays and the cache.
        /// </summary>
        Task<NonComplianceInfo> CheckForNextConformityZenlelin(DateTime date, NonConformity[] minTotalRest2Periods24, NonConformity[] minTotalRest7, NonConformity[] previousMinTotalRest2Periods24, bool[] weeklyZenlelinExceptionCache);
        Task<DateTime> CheckForNextConformity(DateTime currentDateTime, List<int> sevenDayHours, NonConformity[] previousMinTotalRest2Periods24, bool[] weeklyZenlelinExceptionCache, Regime[] regimes);
        Task<DateTime> CheckForNextNonConformity(DateTime currentDateTime, List<int> sevenDayHours, NonConformity[] previousMinTotalRest2Periods24, bool[] weeklyZenlelinExceptionCache, Regime[] regimes);

        #endregion Methods
    }
}
