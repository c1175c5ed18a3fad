/*
 * Describes one span of a day with a TimingState and start and end times serialized through
 * TimeSpanConverter, and derives the span's length in hours.
 */
using PriteTec.Common;
using PriteTec.Common.Converters;
using Newtonsoft.Json;
using System;

namespace PriteTec.Sync.Model.Payloads
{
    public class WorkState
    {
        [JsonConverter(typeof(TimeSpanConverter))]
        public TimeSpan StartTime { get; set; }

        [JsonConverter(typeof(TimeSpanConverter))]
        public TimeSpan EndTime { get; set; }

        public TimingState State { get; set; }

        public double Hours
        {
            get
            {
                TimeSpan endTime = EndTime;
                // A zero EndTime means midnight at the day's end, so 22:00 to 00:00 gives 24 - 22
                // = 2 hours.
                if (EndTime == TimeSpan.Zero)
                {
                    endTime = new TimeSpan(1, 0, 0, 0);
                }

                return endTime.Subtract(StartTime).TotalHours;
            }
        }
    }
}
