/*
 * Static helpers that convert between times and slot indices of a day split into intervals per
 * hour, mark non-conformity ranges onto such a day, choose the regime in force at a date and
 * validate a JSON regime configuration against its test basis's schema.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Compliance.Core.Models;
using System.Globalization;
using System.ComponentModel;
using NJsonSchema;
using Compliance.Engine.Exceptions;

namespace Compliance.Engine
{
    public class ComplianceHelper
    {
        public static bool CheckForHours(int[] hours, RegimeBasis basis)
        {
            // True when any slot in the array holds the numeric value of the given basis; the enum
            // is compared as an int.
            return Array.IndexOf(hours, (int)basis) != -1;
        }

        public static DateTimeOffset DateTimeFromIndex(DateTimeOffset baseDate, int index, int intervalsPerHour)
        {
            // Each slot lasts 60 / intervalsPerHour whole minutes, so with 4 intervals index 10
            // lands 150 minutes after baseDate.
            return baseDate.AddMinutes(index * (60 / intervalsPerHour));
        }

        public static int IndexFromDateTime(DateTimeOffset baseDate, DateTimeOffset datetime, int intervalsPerHour)
        {
            int minutes = (int)(datetime - baseDate).TotalMinutes;
            // Partial minutes and partial slots are truncated: 37 minutes at 4 per hour gives slot
            // 2.
            return minutes / (60 / intervalsPerHour);
        }

        public static int[] BuildNonConformingHours(DateTimeOffset baseDate, NonConformity[] ncs, int intervalsPerHour)
        {
            int[] ret = new int[intervalsPerHour * 24];
            foreach(var nc in ncs)
            {
                var dateRange = nc.DateRange;
                // Start slot is inclusive and end slot exclusive; each range needs a set end and
                // must fall within the day after baseDate, or the Value access or array index
                // throws.
                for (int i = IndexFromDateTime(baseDate, dateRange.StartDateTime, intervalsPerHour); i < IndexFromDateTime(baseDate, dateRange.EndDateTime.Value, intervalsPerHour); i++)
                {
                    ret[i] = 1;
                }
            }
            return ret;
        }

        public static Regime GetActiveRegime(DateTimeOffset date, Regime[] regimes)
        {
            Regime ret = null;
            foreach(var regime in regimes)
            {
                // A later match overwrites an earlier one, so the last regime in the array
                // covering the date wins; a null end means open-ended.
                if(regime.DateRange.StartDateTime <= date && (regime.DateRange.EndDateTime == null || regime.DateRange.EndDateTime > date))
                {
                    ret = regime;
                }
            }

            if (ret == null) throw new OverlappingRegimeException("No Regime found for date " + date.ToString("d", CultureInfo.InvariantCulture) + ".");
            return ret;
        }

        public static bool ValidateRegimeConfiguration(TestBasis testBasis, string testConfiguration)
        {
            JsonSchema jsonSchema;
            ICollection<NJsonSchema.Validation.ValidationError> validationResult;

            switch (testBasis)
            {
                case TestBasis.MLC: 
                    jsonSchema = JsonSchema.FromJsonAsync(Constants.MlcSchemaJson).GetAwaiter().GetResult();
                    break;
                case TestBasis.STCW:
                    jsonSchema = JsonSchema.FromJsonAsync(Constants.StcwSchemaJson).GetAwaiter().GetResult();
                    break;
                case TestBasis.USLW8104:
                    jsonSchema = JsonSchema.FromJsonAsync(Constants.UsLw8104SchemaJson).GetAwaiter().GetResult();
                    break;
                default:
                    throw new InvalidEnumArgumentException($"Unexpected test basis encountered: '{testBasis}'");
            }

            // The schema is parsed anew on each call, and any validation error makes the result
            // false.
            validationResult = jsonSchema.Validate(testConfiguration);
            return !validationResult.Any();
        }
    }
}
