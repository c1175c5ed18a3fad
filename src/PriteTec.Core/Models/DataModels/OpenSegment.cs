/*
 * Holds an open work period with its work type and a start clipped to today.
 */
using System;

namespace PriteTec.Core.Models.DataModels
{
    public class OpenSegment
    {
        public DateTime Start { get; private set; }
        public DateTime StartOnToday { get; private set; }
        public DateTime End { get; private set; }
        public string WorkType { get; private set; }

        public OpenSegment(DateTime start, DateTime end, string workType, DateTime today)
        {
            this.Start = start;
            // today must carry no time of day. A start on any other day, for example 22:00
            // yesterday, gives StartOnToday as today at 00:00.
            this.StartOnToday = start.Date != today ? today : start;
            this.End = end;
            this.WorkType = workType;
        }
    }
}
