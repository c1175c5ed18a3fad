/*
 * Groups one Timeline and two lists of Timeline objects into a single object with no logic of its
 * own.
 */
using System.Collections.Generic;
using PriteTec.Core.Models.DataModels;

namespace PriteTec.Core.Services
{
    public class DataToSync
    {
        public Timeline DailyComment { get; set; }

        public List<Timeline> AlteredSessionsTimelines { get; set; }

        public List<Timeline> NCsTimelines { get; set; }
    }
}
