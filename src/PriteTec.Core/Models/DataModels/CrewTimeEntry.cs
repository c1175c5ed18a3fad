/*
 * Groups lists of Timeline days and Timesheet periods for crew time.
 */
using System.Collections.Generic;

namespace PriteTec.Core.Models.DataModels
{
    public class CrewTimeEntry
    {
        public List<Timeline> Timelines { get; set; }
        public List<Timesheet> Timesheets { get; set; }
    }
}
