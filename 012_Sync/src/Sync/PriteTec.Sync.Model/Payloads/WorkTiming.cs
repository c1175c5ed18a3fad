using System;
using PriteTec.Common;

namespace PriteTec.Sync.Model.Payloads
{
    public class WorkTiming
    {
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public TimingState State { get; set; }
    }
}
