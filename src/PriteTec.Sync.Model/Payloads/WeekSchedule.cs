/*
 * Plain data for one weekday inside CrewSchedule.Schedule; WorkStates starts as an empty list,
 * while WorkTimings starts null.
 */
using System.Collections.Generic;
using PriteTec.Common;
namespace PriteTec.Sync.Model.Payloads
{
    public class WeekSchedule
    {
        public DayOfTheWeek Weekday { get; set; }
        public ICollection<WorkState> WorkStates { get; set; } = new List<WorkState>();
        public ICollection<WorkTiming> WorkTimings { get; set; }
    }
}
