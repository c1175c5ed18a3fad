/*
 * Converts compliance data between the app's stored models, the mobile API contract types, the
 * sync model and the compliance engine's types, and builds the inputs the engine works on.
 * DatedRegime records become engine Regime objects, and engine NonComplianceInfo results are
 * flattened into NC lists. NCs become sync NonConformity records whose text is built from the
 * regime's JSON test configuration. Lists of Timeline are turned into a look-back array of NCs, a
 * per-week flag array, and 0/1 work vectors of 15-minute slots spanning eight days. The class
 * holds no state, so the methods can be called in any order.
 */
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
        /// <summary>
        /// Yields null when either the dated regime or its Regime is null, rather than throwing.
        /// </summary>
        public static string GetRegimeName(this DatedRegime datedRegime) => datedRegime?.Regime?.Name;

        /// <summary>
        /// Returns an empty string, not null, when the flag is off, so callers can concatenate the
        /// result directly.
        /// </summary>
        public static string GetRegimeDescription(this DatedRegime datedRegime)
        {
            if (!datedRegime.IsZenlelinException()) return "";
            return Labels.Regime.PlusZenlelin;
        }

        /// <summary>
        /// Parses the regime's TestConfiguration as untyped JSON on every call. A null or empty
        /// configuration, or a null regime, yields false.
        /// </summary>
        public static bool IsZenlelinException(this DatedRegime datedRegime)
        {
            var testConfiguration = !string.IsNullOrEmpty(datedRegime?.Regime?.TestConfiguration) ? JsonConvert.DeserializeObject(datedRegime?.Regime?.TestConfiguration) as dynamic : null;
            // The ?? turns a null result from the dynamic access into false before the cast to
            // bool.
            return (bool)(testConfiguration?.checkZenlelinException ?? false);
        }

        /// <summary>
        /// Returns null when there is no Regime, so callers must handle a missing engine regime.
        /// </summary>
        public static global::Compliance.Core.Models.Regime ToEngineRegime(this DatedRegime datedRegime)
        {
            if (datedRegime?.Regime == null)
                return null;
            var id = (int)datedRegime.Regime.Id;
            var testBasis = datedRegime.Regime.TestBasis.ToEngineTestBasis();
            var regimeBasis = datedRegime.Regime.Basis.ToEngineRegimeBasis();
            var testConfiguration = datedRegime.Regime.TestConfiguration;
            // A missing ActiveFrom becomes the default DateTime and is then converted implicitly
            // to a DateTimeOffset.
            var activeFrom = (DateTimeOffset)datedRegime.ActiveFrom.GetValueOrDefault();
            // ActiveTo is converted to UTC first, so the DateTimeOffset built below carries a zero
            // offset. A null ActiveTo leaves the end date null, meaning the regime has no end.
            var activeTo = datedRegime.ActiveTo?.ToUniversalTime();
            var endDate = activeTo != null
                ? (DateTimeOffset?)new DateTimeOffset((DateTime)activeTo)
                : (DateTimeOffset?)null;
            return new global::Compliance.Core.Models.Regime(id, testBasis, regimeBasis, testConfiguration, activeFrom, endDate);
        }

        /// <summary>
        /// Only MLC and STCW are matched by name. Any other value, null included, falls through to
        /// USLW8104.
        /// </summary>
        public static global::Compliance.Core.Models.TestBasis ToEngineTestBasis(this PriteTec.Api.Mobile.Client.Contracts.TestBasis? testBasis)
        {
            if (testBasis == PriteTec.Api.Mobile.Client.Contracts.TestBasis.MLC)
                return global::Compliance.Core.Models.TestBasis.MLC;
            return testBasis == PriteTec.Api.Mobile.Client.Contracts.TestBasis.STCW ? global::Compliance.Core.Models.TestBasis.STCW : global::Compliance.Core.Models.TestBasis.USLW8104;
        }

        /// <summary>
        /// Work maps to Work. Every other value, null included, becomes Rest.
        /// </summary>
        public static global::Compliance.Core.Models.RegimeBasis ToEngineRegimeBasis(this PriteTec.Api.Mobile.Client.Contracts.RegimeBasis? regimeBasis) => regimeBasis == PriteTec.Api.Mobile.Client.Contracts.RegimeBasis.Work ? global::Compliance.Core.Models.RegimeBasis.Work : global::Compliance.Core.Models.RegimeBasis.Rest;

        /// <summary>
        /// Concatenates the eight engine lists in this fixed order, so the result is grouped by
        /// list, and each list must be non-null. Each entry's type comes from its own
        /// NonConformityType, not from the list that held it. EndDateTime.Value requires every
        /// entry to have an end. Taking .DateTime keeps the clock time and drops the offset.
        /// </summary>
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
          StartDateTime = nc.DateRange.StartDateTime.DateTime,
          EndDateTime = nc.DateRange.EndDateTime.Value.DateTime,
          OccurredOn = nc.OccurredOn.DateTime,
          NonConformityType = nc.NonConformityType.ToModelNonConformityType(),
          Fatal = nc.Fatal,
          MinTotalSevenDayException = nc.MinTotalSevenDayException,
          ZenlelinExceptionCandidate = nc.ZenlelinExceptionCandidate
      })
      .ToList();
        }

        /// <summary>
        /// The seven named engine types map one-to-one. Any other engine value becomes None.
        /// </summary>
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

        /// <summary>
        /// Reverse of the engine-to-model mapping, except that unmatched values, None included,
        /// become MaxTotalWork24. So an NC of type None sent to the engine and mapped back returns
        /// as MaxTotalWork24, not None.
        /// </summary>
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

        /// <summary>
        /// Same seven cases as the engine mapping, read from the common enum. Anything else becomes
        /// None.
        /// </summary>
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

        /// <summary>
        /// Compares the nullable contract type case by case. Null or any unmatched value gives
        /// None.
        /// </summary>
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

        /// <summary>
        /// Unlike the other mappings, an unmatched value such as None throws instead of falling
        /// back to a default.
        /// </summary>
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
                    throw new Exception(string.Format("Unhandled NC Type {0}", ncType));
            }
        }

        /// <summary>
        /// Because the type goes through ToAPINonConformityType, an NC whose type is None makes
        /// this method throw. The description text is built against the given regime's thresholds.
        /// </summary>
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
            // Thresholds come from the regime's JSON test configuration. When the configuration or
            // a property is absent, the fallbacks are 14h work in 24h, 77h in 7 days, 6h
            // continuous rest and 10h total rest in 24h.
            var testConfiguration = !string.IsNullOrEmpty(regime?.Regime?.TestConfiguration) ? JsonConvert.DeserializeObject(regime?.Regime?.TestConfiguration) as dynamic : null;

            switch (nc.NonConformityType)
            {
                case Core.Models.Enums.NCType.MaxTotalWork24:
                    // Example: a configuration of {"MaxTotalWorkIn24Hours":13} puts 13h into this
                    // text, while an empty configuration puts 14h.
                    return $"{Labels.Compliance.MoreThanUpper} {testConfiguration?.MaxTotalWorkIn24Hours ?? 14}h {Labels.Compliance.OfTotalWork24hPeriod}";
                case Core.Models.Enums.NCType.MaxTotalWork7:
                    return string.Format("{0} {1}h {2}", Labels.Compliance.MoreThanUpper, testConfiguration?.TotalIn7Days ?? 77, Labels.Compliance.WorkIn7dPeriod);
                case Core.Models.Enums.NCType.MinContinuousRest24:
                    return string.Format("{0} {1}h {2}", Labels.Compliance.NoMinimum, testConfiguration?.MinContRestIn24Hours ?? 6, Labels.Compliance.ConsecutiveRestPeriod);
                case Core.Models.Enums.NCType.MinTotalRest24:
                    return string.Format("{0} {1}h {2}", Labels.Compliance.LessThan, testConfiguration?.MinTotalRestIn24Hours ?? 10, Labels.Compliance.TotalRestIn24hPeriod);
                case Core.Models.Enums.NCType.MinTotalRest2Periods24:
                    return Labels.Compliance.MinTotalRest2Periods;
                case Core.Models.Enums.NCType.MinTotalRest7:
                    // Reads the same TotalIn7Days key, with the same 77 default, as the seven-day
                    // work case above.
                    return string.Format("{0} {1}h {2}", Labels.Compliance.LessThan, testConfiguration?.TotalIn7Days ?? 77, Labels.Compliance.RestIn7dPeriod);
                case Core.Models.Enums.NCType.TwoDayDerogation:
                    return Labels.Compliance.TwoDayDerogation;
                default:
                    // None and any other unlisted type give an empty description.
                    return "";
            }
        }

        /// <summary>
        /// Collects MinTotalRest2Periods24 NCs from every timeline that overlap the window from
        /// checkFrom minus 168 hours up to checkFrom, and converts them to engine NonConformity
        /// objects. Duplicates across timelines are kept.
        /// </summary>
        public static global::Compliance.Core.Models.NonConformity[] GetPreviousMinTotalRest2Periods24(
            this List<Timeline> timelines,
            DateTime checkFrom)
        {
            DateTime dateTime168hAgo = checkFrom.AddHours(-168.0);
            return timelines.SelectMany(t => t.NCs).Where(nc =>
            {
                // Both bounds are inclusive. An NC ending exactly 168 hours before checkFrom, or
                // starting exactly at checkFrom, is kept.
                if (nc.NonConformityType == Core.Models.Enums.NCType.MinTotalRest2Periods24 && nc.EndDateTime >= dateTime168hAgo)
                    return nc.StartDateTime <= checkFrom;
                return false;
            }).Select(nc => new global::Compliance.Core.Models.NonConformity(nc.OccurredOn, nc.NonConformityType.ToEngineNonConformityType(), nc.StartDateTime, nc.EndDateTime, nc.Fatal, nc.ZenlelinExceptionCandidate))
              .ToArray();
        }

        /// <summary>
        /// Builds one flag per week, each week starting on a Sunday and running from the first
        /// Sunday timeline to the last one. A week's flag is true when any timeline dated in that
        /// week has a non-fatal MinTotalRest7 NC.
        /// </summary>
        public static bool[] GetWeeklyZenlelinExceptionCache(this List<Timeline> timelines)
        {
            // First and last are taken in list order, so the range depends on the list being in
            // date order. With no Sunday at all, MaxValue exceeds MinValue, the loop never runs
            // and the array is empty.
            var sunday1 = timelines.FirstOrDefault(t => t.Date.DayOfWeek == DayOfWeek.Sunday)?.Date ?? DateTime.MaxValue;
            var sunday2 = timelines.LastOrDefault(t => t.Date.DayOfWeek == DayOfWeek.Sunday)?.Date ?? DateTime.MinValue;
            List<bool> weeklyCache = new List<bool>();
            // Example: Sunday dates 14 days apart give three iterations, hence three flags, the
            // last covering the week that starts on the final Sunday.
            while (sunday1 <= sunday2)
            {
                weeklyCache.Add(timelines.Where(t => t.Date >= sunday1 && t.Date < sunday1.AddDays(7.0)).SelectMany(t => t.NCs).Any(nc => nc.NonConformityType == Core.Models.Enums.NCType.MinTotalRest7 && !nc.Fatal));
                sunday1 = sunday1.AddDays(7.0);
            }
            return weeklyCache.ToArray();
        }

        /// <summary>
        /// Produces 8 × 96 = 768 values, oldest day first, covering timeline.Date minus seven days
        /// through timeline.Date. Slot i of a day stands for minutes 15i to 15i+15.
        /// </summary>
        public static List<int> GetComplianceWorkTimings(this Timeline timeline, List<Timeline> previousTimelines)
        {
            // The current timeline is appended after the previous ones, so FirstOrDefault prefers
            // an earlier entry that has the same date.
            IEnumerable<Timeline> allTimelines = previousTimelines.Concat(new Timeline[1] { timeline });
            // Reverse turns offsets 0..7 back into chronological order, ending on the timeline's
            // own day.
            IEnumerable<DateTime> dateTimes = (from d in Enumerable.Range(0, 8)
                                               select timeline.Date.AddDays(-d)).Reverse();
            List<int> workTimings = new List<int>();
            foreach (DateTime weekDay in dateTimes)
            {
                // Dates are matched with exact equality, so a timeline whose Date carries a
                // different time of day is not found and its day becomes 96 zeros.
                Timeline dayTimeline = allTimelines.FirstOrDefault(t => t.Date.Equals(weekDay));
                IEnumerable<int> dayIntervals = dayTimeline?.WorkSegments == null ? Enumerable.Select(Enumerable.Range(0, 96), x => 0) : Enumerable.Select(Enumerable.Range(0, 96), index =>
                {
                    // A slot is 1 when its start lies in a segment, using an inclusive start and
                    // exclusive end. Example: a segment from 08:00 to 09:30 marks slots 32 through
                    // 37, since slot 38 starts exactly at 09:30.
                    if (!Enumerable.Any(dayTimeline.WorkSegments, t => t.StartTime <= TimeSpan.FromMinutes(index * 15) && t.EndTime > TimeSpan.FromMinutes(index * 15)))
                        return 0;
                    return 1;
                });
                workTimings.AddRange(dayIntervals);
            }
            return workTimings;
        }

        /// <summary>
        /// Builds the same eight-day vector ending on now's date, then trims it to a seven-day
        /// window aligned to the current quarter hour.
        /// </summary>
        public static List<int> GetPredictionWorkTimings(
          this List<Timeline> timelines,
          DateTime now)
        {
            IEnumerable<DateTime> dateTimes = (from d in Enumerable.Range(0, 8)
                                               select now.Date.AddDays(-d)).Reverse();
            int intervalsPerDay = 96;
            List<int> workTimings = new List<int>();
            foreach (DateTime weekDay in dateTimes)
            {
                Timeline timeline = timelines.FirstOrDefault(t => t.Date.Equals(weekDay));
                IEnumerable<int> dayIntervals = timeline?.WorkSegments == null ? Enumerable.Select(Enumerable.Range(0, intervalsPerDay), x => 0) : Enumerable.Select(Enumerable.Range(0, intervalsPerDay), index =>
                {
                    if (!Enumerable.Any(timeline.WorkSegments, t => t.StartTime <= TimeSpan.FromMinutes(index * 15) && t.EndTime > TimeSpan.FromMinutes(index * 15)))
                        return 0;
                    return 1;
                });
                workTimings.AddRange(dayIntervals);
            }
            // The cast applies before the integer division, giving whole 15-minute slots. Example:
            // at 14:20 it skips 57 slots and takes 672, so the window runs from 14:15 seven days
            // earlier to 14:15 today, leaving out the current slot.
            return workTimings.Skip((int)now.TimeOfDay.TotalMinutes / 15).Take(7 * intervalsPerDay).ToList();
        }
    }
}
