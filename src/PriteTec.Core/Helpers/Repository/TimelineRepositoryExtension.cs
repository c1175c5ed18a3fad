/*
 * Stores a timeline as a JSON row keyed by its date only. This gives one key per calendar day, and
 * the time of day never reaches the key.
 */
using Newtonsoft.Json;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Repositories.DataObjects;
using System;

namespace PriteTec.Core.Helpers.Repository
{
    public static class TimelineRepositoryExtension
    {
        public static TimelineDataObject ToDataObject(this Timeline timeline)
        {
            return new TimelineDataObject
            {
                Key = timeline.Date.ToTimelineDataObjectKey(),
                Value = JsonConvert.SerializeObject(timeline)
            };
        }

        /// <summary>
        /// Reads back the JSON written by ToDataObject; the key is not consulted.
        /// </summary>
        public static Timeline ToTimeline(this TimelineDataObject dataObject)
        {
            return JsonConvert.DeserializeObject<Timeline>(dataObject.Value);
        }

        /// <summary>
        /// Six digits: day, then month, then the year modulo 100, all formatted with the current
        /// culture.
        /// </summary>
        public static string ToTimelineDataObjectKey(this DateTime date) => date.ToString("ddMMyy");
    }
}
