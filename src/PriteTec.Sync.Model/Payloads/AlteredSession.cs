/*
 * Plain data for one altered session nested in HourRecordUpdate; WorkStates starts as an empty
 * list, while WorkTimings starts null.
 */
using System;
using System.Collections.Generic;
using PriteTec.Sync.Model.Common;

namespace PriteTec.Sync.Model.Payloads
{
    public class AlteredSession
    {
        public DateTime OccurredOn { get; set; }
        public ICollection<WorkState> WorkStates { get; set; } = new List<WorkState>();
        public ICollection<WorkTiming> WorkTimings { get; set; }
        public DateTime Modified { get; set; }
    }
}
