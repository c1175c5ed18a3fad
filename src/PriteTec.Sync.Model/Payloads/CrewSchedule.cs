/*
 * Payload describing a weekly schedule for one work history entry, with an active date span and a
 * schedule entry per weekday. Its constructor builds the whole validator tree.
 * CrewScheduleValidator combines the common PayloadValidator with a WeekScheduleValidator. That
 * validator in turn checks each week's WorkTiming and WorkState entries with their own validators.
 */
using System;
using System.Collections.Generic;
using PriteTec.Sync.Model.Validators;

namespace PriteTec.Sync.Model.Payloads
{
    public class CrewSchedule : BasePayload
    {
        public int Id { get; set; }
        public int WorkHistoryId { get; set; }
        public bool NWKHoursMayVary { get; set; }
        public bool Watchkeeper { get; set; }
        public DateTime ActiveFrom { get; set; }
        public DateTime? ActiveTo { get; set; }
        public ICollection<WeekSchedule> Schedule { get; set; } = new List<WeekSchedule>();

        public CrewSchedule() : base(new CrewScheduleValidator(
                                        new PayloadValidator(),
                                        new WeekScheduleValidator(
                                            new WorkTimingValidator(),
                                            new WorkStateValidator())))
        {

        }
    }
}
