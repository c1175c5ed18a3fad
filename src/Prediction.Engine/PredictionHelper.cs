using Compliance.Core.Models;
using Newtonsoft.Json;
using NJsonSchema;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Prediction.Engine
{
    /// <summary>
    /// Class to hold Helper functions for the Prediction Engine
    /// </summary>
    public class PredictionHelper
    {
        /// <summary>
        /// Get index from base date time with offset and interval length. Similar to <see cref="IndexFromDateTime(DateTimeOffset, DateTimeOffset, int)" />, but calculates back from the index.
        /// </summary>
        /// <param name="baseDate">Date with zero-hour from which to calculate the index <see cref="DateTimeOffset"/></param>
        /// <param name="index">The index for which the <see cref="DateTimeOffset"/> should be calculated</param>
        /// <param name="intervalsPerHour">The number of intervals per hour <see cref="int"/></param>
        /// <returns>The DateTime<see cref="DateTimeOffset"/></returns>
        public static DateTimeOffset DateTimeFromIndex(DateTimeOffset baseDate, int index, int intervalsPerHour)
        {
            // Integer division, so 4 intervals per hour gives 15 minutes and index 10 lands 150
            // minutes after baseDate. An intervalsPerHour of 0 throws DivideByZeroException.
            var minsPerInterval = 60 / intervalsPerHour;

            return baseDate.AddMinutes(index * minsPerInterval);
        }

        /// <summary>
        /// Check a given calculationConfiguration against the test-basis schema and verify the presence of required fields.
        /// </summary>
        /// <param name="testBasis"><see cref="TestBasis"/></param>
        /// <param name="testConfiguration">The calculation configuration as JSON string. <see cref="CalculationDescriptor.Configuration"/></param>
        /// <returns>True if the schema was successfully checked against the configuration</returns>
        public static bool ValidateRegimeConfiguration(TestBasis testBasis, string testConfiguration)
        {
            JsonSchema schema;
            switch (testBasis)
            {
                case TestBasis.MLC:
                    // The schema text is parsed again on every call and waited on synchronously.
                    schema = JsonSchema.FromJsonAsync(Constants.MlcSchemaJson).GetAwaiter().GetResult();
                    break;
                case TestBasis.STCW:
                    schema = JsonSchema.FromJsonAsync(Constants.StcwSchemaJson).GetAwaiter().GetResult();
                    break;
                case TestBasis.USLW8104:
                    schema = JsonSchema.FromJsonAsync(Constants.UsLw8104SchemaJson).GetAwaiter().GetResult();
                    break;
                // Any test basis without a schema here is rejected, not treated as valid.
                default:
                    throw new InvalidEnumArgumentException(
                        $@"Unexpected test basis encountered: '{testBasis}'");
            }

            // Validate returns the list of errors, so an empty list means the configuration
            // conforms.
            var validationErrors = schema.Validate(testConfiguration);

            return !validationErrors.Any();
        }

        /// <summary>
        /// Gets the active regime for a given <paramref name="date"/>.
        /// </summary>
        /// <param name="date">The date for which the regime is to be retrieved.</param>
        /// <param name="regimes">The array of regimes from which the active one has to be found.</param>
        /// <returns>The regime that is active for the given date.</returns>
        public static Regime GetActiveRegime(DateTimeOffset date, Regime[] regimes)
        {
            Regime returnedRegime = null;

            // The loop does not stop at the first match, so when several regimes cover the date,
            // the last one in the array wins. Start is inclusive, end is exclusive, and a missing
            // end means open-ended.
            foreach (var r in regimes)
            {
                if (r.DateRange.StartDateTime <= date &&
                    (!r.DateRange.EndDateTime.HasValue || r.DateRange.EndDateTime.Value > date))
                {
                    returnedRegime = r;
                }
            }

            // An empty array or a date that no regime covers ends here. The message prints the
            // date in invariant short-date form.
            if (returnedRegime == null)
                throw new Exceptions.OverlappingRegimeException(
                    $@"No Regime found for date {date.ToString("d", CultureInfo.InvariantCulture)}.");

            return returnedRegime;
        }

        /// <summary>
        /// Returns the index as <see cref="int"/> from a given <see cref="DateTimeOffset"/> with base date <paramref name="baseDate"/>.
        /// </summary>
        public static int IndexFromDateTime(DateTimeOffset baseDate, DateTimeOffset datetime, int intervalsPerHour)
        {
            // Calculate the index in the hours array in which the non-conformance needs to start
            var difference = (int)(datetime - baseDate).TotalMinutes;
            // Both steps truncate toward zero. With baseDate 00:00, datetime 01:40 and 4 per hour,
            // 100 / 15 gives index 6. A time less than one interval before baseDate also gives 0,
            // not -1.
            var minsPerInterval = 60/intervalsPerHour;
            return difference / minsPerInterval;
        }

        /// <summary>
        /// Build a complete array pattern representing non-conformity states for all days.
        /// </summary>
        /// <param name="ncs">A collection of NonConformities</param>
        /// <param name="intervalsPerHour">Number of intervals per hour in the pattern.</param>
        /// <param name="noOfDays">Depth of past non-conformities to take into account.</param>
        /// <returns>An array of non-conformity state indicators with number of items being {noOfDays} x 24 x {intervalsPerHour} (inclusive).</returns>
        public static int[] BuildNonConformingHours(DateTimeOffset baseDate, IEnumerable<NonConformity> ncs, int intervalsPerHour, int noOfDays)
        {

            // One slot per interval over the whole period, so 7 days at 4 per hour is 672 slots,
            // all starting at 0.
            var nonConformingHours = new int[noOfDays * 24 * intervalsPerHour];

            foreach (var nc in ncs)
            {
                // Calculate the index in the hours array in which the non-conformance needs to be applied
                int ncIndex = IndexFromDateTime(baseDate,nc.DateRange.StartDateTime, intervalsPerHour);

                // Every non-conformity must have an end, because .Value throws when EndDateTime is
                // null.
                int ncEndIndex = IndexFromDateTime(baseDate, nc.DateRange.EndDateTime.Value, intervalsPerHour);

                // The end index is exclusive. Parts before baseDate or past the last slot are
                // clipped, and overlapping non-conformities simply set the same slots to 1 again.
                for (int i = Math.Max(ncIndex, 0); i < Math.Min(ncEndIndex, nonConformingHours.Length); i++)
                {
                    nonConformingHours[i] = 1;
                }
            }

            return nonConformingHours;
        }
    }

}
