using Compliance.Core.Models;
using Newtonsoft.Json;
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Core.Models.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriteTec.Core.Helpers
{
    public static class ComplianceExtension
    {
        public static string GetRegimeName(this DatedRegime datedRegime) => datedRegime?.Regime?.Name;

        public static string GetRegimeDescription(this DatedRegime datedRegime)
        {
            if (!datedRegime.IsZenlelinException()) return "";
            return "(+ Zenlelin)";
        }

        public static bool IsZenlelinException(this DatedRegime datedRegime)
        {
            var obj = !string.IsNullOrEmpty(datedRegime?.Regime?.TestConfiguration) ? JsonConvert.DeserializeObject(datedRegime?.Regime?.TestConfiguration) as dynamic : null;
            return (bool)(obj?.checkZenlelinException ?? false);
        }

        public static global::Compliance.Core.Models.Regime ToEngineRegime(this DatedRegime datedRegime)
        {
            if (datedRegime?.Regime == null)
                return null;
            var id = (int)datedRegime.Regime.Id;
            var testBasis = datedRegime.Regime.TestBasis.ToEngineTestBasis();
            var regimeBasis = datedRegime.Regime.Basis.ToEngineRegimeBasis();
            var testConfiguration = datedRegime.Regime.TestConfiguration;
            var activeFrom = (DateTimeOffset)datedRegime.ActiveFrom.GetValueOrDefault();
            var activeTo = datedRegime.ActiveTo?.ToUniversalTime();
            var from = activeFrom;
            var utc = activeTo != null
                ? (DateTimeOffset?)new DateTimeOffset((DateTime)activeTo)
                : (DateTimeOffset?)null;
            return new global::Compliance.Core.Models.Regime(id, testBasis, regimeBasis, testConfiguration, from, utc);
        }

        public static global::Compliance.Core.Models.TestBasis ToEngineTestBasis(this PriteTec.Api.Mobile.Client.Contracts.TestBasis? testBasis)
        {
            if (testBasis == PriteTec.Api.Mobile.Client.Contracts.TestBasis.MLC)
                return global::Compliance.Core.Models.TestBasis.MLC;
            return testBasis == PriteTec.Api.Mobile.Client.Contracts.TestBasis.STCW ? global::Compliance.Core.Models.TestBasis.STCW : global::Compliance.Core.Models.TestBasis.USLW8104;
        }

        public static global::Compliance.Core.Models.RegimeBasis ToEngineRegimeBasis(this PriteTec.Api.Mobile.Client.Contracts.RegimeBasis? regimeBasis) => regimeBasis == PriteTec.Api.Mobile.Client.Contracts.RegimeBasis.Work ? global::Compliance.Core.Models.RegimeBasis.Work : global::Compliance.Core.Models.RegimeBasis.Rest;

        public static List<NC> ToNCs(this NonComplianceInfo result)
        {
            return result.MinTotalRest7NonConformities
      .Concat(result.MaxTotalWork7NonConformities)
      .Concat(result.MaxTotalWork24NonConformities)
      .Concat(result.MaxTotalWork2Periods24NonConformities)
      .Concat(result.MinTotalRest24NonConformities)
      .Concat(result.MinTotalRest2Periods24NonConformities)
      .Concat(result.MinContinuousRest24NonConformities)
      .Concat(result.TwoDayDerogationNonConformities)
      .Select(nc => new NC()
      {
          StartDateTime = ((NullableDateRange)nc.DateRange).StartDateTime.DateTime,
          EndDateTime = ((NullableDateRange)nc.DateRange).EndDateTime.Value.DateTime,
          OccurredOn = nc.OccurredOn.DateTime,
          NonConformityType = nc.NonConformityType.ToModelNonConformityType(),
          Fatal = nc.Fatal,
          MinTotalSevenDayException = nc.MinTotalSevenDayException,
          ZenlelinExceptionCandidate = nc.ZenlelinExceptionCandidate
      })
      .ToList();
        }

        public static Core.Models.Enums.NCType ToModelNonConformityType(this global::Compliance.Core.Models.NonConformityType ncType)
        {
            switch (ncType)
            {
                case global::Compliance.Core.Models.NonConformityType.MaxTotalWork24:
                    return Core.Models.Enums.NCType.MaxTotalWork24;
                case global::Compliance.Core.Models.NonConformityType.MaxTotalWork7:
                    return Core.Models.Enums.NCType.MaxTotalWork7;
                case global::Compliance.Core.Models.NonConformityType.MinContinuousRest24:
                    return Core.Models.Enums.NCType.MinContinuousRest24;
                case global::Compliance.Core.Models.NonConformityType.MinTotalRest24:
                    return Core.Models.Enums.NCType.MinTotalRest24;
                case global::Compliance.Core.Models.NonConformityType.MinTotalRest7:
                    return Core.Models.Enums.NCType.MinTotalRest7;
                case global::Compliance.Core.Models.NonConformityType.TwoDayDerogation:
                    return Core.Models.Enums.NCType.TwoDayDerogation;
                case global::Compliance.Core.Models.NonConformityType.MinTotalRest2Periods24:
                    return Core.Models.Enums.NCType.MinTotalRest2Periods24;
                default:
                    return Core.Models.Enums.NCType.None;
            }
        }

        public static global::Compliance.Core.Models.NonConformityType ToEngineNonConformityType(this PriteTec.Core.Models.Enums.NCType ncType)
        {
            switch (ncType)
            {
                case PriteTec.Core.Models.Enums.NCType.MaxTotalWork24:
                    return global::Compliance.Core.Models.NonConformityType.MaxTotalWork24;
                case PriteTec.Core.Models.Enums.NCType.MaxTotalWork7:
                    return global::Compliance.Core.Models.NonConformityType.MaxTotalWork7;
                case PriteTec.Core.Models.Enums.NCType.MinContinuousRest24:
                    return global::Compliance.Core.Models.NonConformityType.MinContinuousRest24;
                case PriteTec.Core.Models.Enums.NCType.MinTotalRest24:
                    return global::Compliance.Core.Models.NonConformityType.MinTotalRest24;
                case PriteTec.Core.Models.Enums.NCType.MinTotalRest7:
                    return global::Compliance.Core.Models.NonConformityType.MinTotalRest7;
                case PriteTec.Core.Models.Enums.NCType.TwoDayDerogation:
                    return global::Compliance.Core.Models.NonConformityType.TwoDayDerogation;
                case PriteTec.Core.Models.Enums.NCType.MinTotalRest2Periods24:
                    return global::Compliance.Core.Models.NonConformityType.MinTotalRest2Periods24;
                default:
                    return global::Compliance.Core.Models.NonConformityType.MaxTotalWork24;
            }
        }

        public static Core.Models.Enums.NCType ToModelNonConformityType(this PriteTec.Common.NonConformityType ncType)
        {
            switch (ncType)
            {
                case PriteTec.Common.NonConformityType.MaxTotalWork24:
                    return Core.Models.Enums.NCType.MaxTotalWork24;
                case PriteTec.Common.NonConformityType.MaxTotalWork7:
                    return Core.Models.Enums.NCType.MaxTotalWork7;
                case PriteTec.Common.NonConformityType.MinContinuousRest24:
                    return Core.Models.Enums.NCType.MinContinuousRest24;
                case PriteTec.Common.NonConformityType.MinTotalRest24:
                    return Core.Models.Enums.NCType.MinTotalRest24;
                case PriteTec.Common.NonConformityType.MinTotalRest7:
                    return Core.Models.Enums.NCType.MinTotalRest7;
                case PriteTec.Common.NonConformityType.TwoDayDerogation:
                    return Core.Models.Enums.NCType.TwoDayDerogation;
                case PriteTec.Common.NonConformityType.MinTotalRest2Periods24:
                    return Core.Models.Enums.NCType.MinTotalRest2Periods24;
                default:
                    return Core.Models.Enums.NCType.None;
            }
        }

        public static Core.Models.Enums.NCType ToModelNonConformityType(this PriteTec.Api.Mobile.Client.Contracts.NonConformityType? ncType)
        {
            if (ncType == PriteTec.Api.Mobile.Client.Contracts.NonConformityType.MaxTotalWork24)
                return Core.Models.Enums.NCType.MaxTotalWork24;
            if (ncType == PriteTec.Api.Mobile.Client.Contracts.NonConformityType.MaxTotalWork7)
                return Core.Models.Enums.NCType.MaxTotalWork7;
            if (ncType == PriteTec.Api.Mobile.Client.Contracts.NonConformityType.MinContinuousRest24)
                return Core.Models.Enums.NCType.MinContinuousRest24;
            if (ncType == PriteTec.Api.Mobile.Client.Contracts.NonConformityType.MinTotalRest24)
                return Core.Models.Enums.NCType.MinTotalRest24;
            if (ncType == PriteTec.Api.Mobile.Client.Contracts.NonConformityType.MinTotalRest7)
                return Core.Models.Enums.NCType.MinTotalRest7;
            if (ncType == PriteTec.Api.Mobile.Client.Contracts.NonConformityType.TwoDayDerogation)
                return Core.Models.Enums.NCType.TwoDayDerogation;
            return ncType == PriteTec.Api.Mobile.Client.Contracts.NonConformityType.MinTotalRest2Periods24 ? Core.Models.Enums.NCType.MinTotalRest2Periods24 : Core.Models.Enums.NCType.None;
        }

        public static PriteTec.Common.NonConformityType ToAPINonConformityType(this PriteTec.Core.Models.Enums.NCType ncType)
        {
            switch (ncType)
            {
                case PriteTec.Core.Models.Enums.NCType.MaxTotalWork24:
                    return PriteTec.Common.NonConformityType.MaxTotalWork24;
                case PriteTec.Core.Models.Enums.NCType.MaxTotalWork7:
                    return PriteTec.Common.NonConformityType.MaxTotalWork7;
                case PriteTec.Core.Models.Enums.NCType.MinContinuousRest24:
                    return PriteTec.Common.NonConformityType.MinContinuousRest24;
                case PriteTec.Core.Models.Enums.NCType.MinTotalRest24:
                    return PriteTec.Common.NonConformityType.MinTotalRest24;
                case PriteTec.Core.Models.Enums.NCType.MinTotalRest7:
                    return PriteTec.Common.NonConformityType.MinTotalRest7;
                case PriteTec.Core.Models.Enums.NCType.TwoDayDerogation:
                    return PriteTec.Common.NonConformityType.TwoDayDerogation;
                case PriteTec.Core.Models.Enums.NCType.MinTotalRest2Periods24:
                    return PriteTec.Common.NonConformityType.MinTotalRest2Periods24;
                default:
                    throw new Exception(string.Format("Unhandled NC Type {0}", (object)ncType));
            }
        }

        public static PriteTec.Sync.Model.Common.NonConformity ToSyncNonConformity(this NC nc, DatedRegime regime)
        {
            return new PriteTec.Sync.Model.Common.NonConformity()
            {
                StartDateTime = nc.StartDateTime,
                EndDateTime = nc.EndDateTime,
                OccurredOn = nc.OccurredOn,
                NonConformityType = nc.NonConformityType.ToAPINonConformityType(),
                Fatal = nc.Fatal,
                Description = nc.Description(regime),
                MinTotalSevenDayException = nc.MinTotalSevenDayException,
                ZenlelinExceptionCandidate = nc.ZenlelinExceptionCandidate
            };
        }

        public static string Description(this NC nc, DatedRegime regime)
        {
            var obj = !string.IsNullOrEmpty(regime?.Regime?.TestConfiguration) ? JsonConvert.DeserializeObject(regime?.Regime?.TestConfiguration) as dynamic : null;

            switch (nc.NonConformityType)
            {
                case Core.Models.Enums.NCType.MaxTotalWork24:
                    return $"{"More than"} {obj?.MaxTotalWorkIn24Hours ?? 14}h {"of total work in 24h period"}";
                case Core.Models.Enums.NCType.MaxTotalWork7:
                    return string.Format("{0} {1}h {2}", "More than", obj?.TotalIn7Days ?? 77, "work in 7d period");
                case Core.Models.Enums.NCType.MinContinuousRest24:
                    return string.Format("{0} {1}h {2}", "No minimum", obj?.MinContRestIn24Hours ?? 6, "consecutive rest period");
                case Core.Models.Enums.NCType.MinTotalRest24:
                    return string.Format("{0} {1}h {2}", "Less than", obj?.MinTotalRestIn24Hours ?? 10, "total rest in 24h period");
                case Core.Models.Enums.NCType.MinTotalRest2Periods24:
                    return "Min total rest comprises more than 2 periods";
                case Core.Models.Enums.NCType.MinTotalRest7:
                    return string.Format("{0} {1}h {2}", "Less than", obj?.TotalIn7Days ?? 77, "rest in 7d period");
                case Core.Models.Enums.NCType.TwoDayDerogation:
                    return "Two day derogation";
                default:
                    return "";
            }
        }

        public static global::Compliance.Core.Models.NonConformity[] GetPreviousMinTotalRest2Periods24(
            this List<Timeline> timelines,
            DateTime checkFrom)
        {
            DateTime dateTime168hAgo = checkFrom.AddHours(-168.0);
            return timelines.SelectMany(nc => nc.NCs).Where(nc =>
            {
                if (nc.NonConformityType == Core.Models.Enums.NCType.MinTotalRest2Periods24 && nc.EndDateTime >= dateTime168hAgo)
                    return nc.StartDateTime <= checkFrom;
                return false;
            }).Select(nc => new global::Compliance.Core.Models.NonConformity(nc.OccurredOn, nc.NonConformityType.ToEngineNonConformityType(), nc.StartDateTime, nc.EndDateTime, nc.Fatal, nc.ZenlelinExceptionCandidate))
              .ToArray();
        }

        public static bool[] GetWeeklyZenlelinExceptionCache(this List<Timeline> timelines)
        {
            var sunday1 = timelines.FirstOrDefault(t => t.Date.DayOfWeek == DayOfWeek.Sunday)?.Date ?? DateTime.MaxValue;
            var sunday2 = timelines.LastOrDefault(t => t.Date.DayOfWeek == DayOfWeek.Sunday)?.Date ?? DateTime.MinValue;
            List<bool> boolList = new List<bool>();
            while (sunday1 <= sunday2)
            {
                var newItem = timelines.Where(t => t.Date >= sunday1 && t.Date < sunday1.AddDays(7.0)).SelectMany(nc => nc.NCs).Any(nc => nc.NonConformityType == Core.Models.Enums.NCType.MinTotalRest7 && !nc.Fatal);
                boolList.Add(newItem);
                sunday1 = sunday1.AddDays(7.0);
            }
            return boolList.ToArray();
        }

        public static List<int> GetComplianceWorkTimings(this Timeline timeline, List<Timeline> previousTimelines)
        {
            IEnumerable<Timeline> source = (previousTimelines).Concat((IEnumerable<Timeline>)new Timeline[1] { timeline });
            IEnumerable<DateTime> dateTimes = (from d in Enumerable.Range(0, 8)
                                               select timeline.Date.AddDays((double)-d)).Reverse();
            List<int> intList = new List<int>();
            foreach (DateTime weekDay in dateTimes)
            {
                DateTime datetime = weekDay;
                Timeline timeline1 = source.FirstOrDefault(t => t.Date.Equals(datetime));
                IEnumerable<int> collection = timeline1?.WorkSegments == null ? Enumerable.Select(Enumerable.Range(0, 96), x => 0) : Enumerable.Select(Enumerable.Range(0, 96), index =>
                {
                    if (!Enumerable.Any(timeline1.WorkSegments, t => t.StartTime <= TimeSpan.FromMinutes((double)(index * 15)) && t.EndTime > TimeSpan.FromMinutes((double)(index * 15))))
                        return 0;
                    return 1;
                });
                intList.AddRange(collection);
            }
            return intList;
        }

        public static List<int> GetPredictionWorkTimings(
          this List<Timeline> timelines,
          DateTime now)
        {
            IEnumerable<DateTime> dateTimes = (from d in Enumerable.Range(0, 8)
                                               select now.Date.AddDays((double)-d)).Reverse();
            int count = 96;
            List<int> intList = new List<int>();
            foreach (DateTime weekDay in dateTimes)
            {
                DateTime datetime = weekDay;
                Timeline timeline = timelines.FirstOrDefault(t => t.Date.Equals(datetime));
                IEnumerable<int> collection = timeline?.WorkSegments == null ? Enumerable.Select(Enumerable.Range(0, count), x => 0) : Enumerable.Select(Enumerable.Range(0, count), index =>
                {
                    if (!Enumerable.Any(timeline.WorkSegments, t => t.StartTime <= TimeSpan.FromMinutes((double)(index * 15)) && t.EndTime > TimeSpan.FromMinutes((double)(index * 15))))
                        return 0;
                    return 1;
                });
                intList.AddRange(collection);
            }
            return ((IEnumerable<int>)intList).Skip<int>((int)now.TimeOfDay.TotalMinutes / 15).Take<int>(7 * count).ToList<int>();
        }
    }
}
