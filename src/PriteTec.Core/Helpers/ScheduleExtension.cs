/*
 * Converts a sync-payload crew schedule into the mobile API contract shape. Scalar fields are
 * copied, and each weekday entry is rebuilt with new lists of work states and work timings. The
 * private state mapper collapses the sync timing states into two API values.
 */
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Sync.Model.Payloads;
using System.Linq;
using CrewSchedule = PriteTec.Api.Mobile.Client.Contracts.CrewSchedule;
using PriteTecTimingState = PriteTec.Common.TimingState;
using TimingState = PriteTec.Api.Mobile.Client.Contracts.TimingState;
using WeekSchedule = PriteTec.Api.Mobile.Client.Contracts.WeekSchedule;
using WorkState = PriteTec.Api.Mobile.Client.Contracts.WorkState;
using WorkTiming = PriteTec.Api.Mobile.Client.Contracts.WorkTiming;

namespace PriteTec.Core.Helpers
{
    public static class ScheduleExtension
    {
        /// <summary>
        /// ToList builds new lists at every level, so the result shares no collections with the
        /// payload. Schedule and each entry's WorkStates and WorkTimings must be non-null, because
        /// Enumerable.Select throws on a null source.
        /// </summary>
        public static CrewSchedule ToAPISchedule(this PriteTec.Sync.Model.Payloads.CrewSchedule payload)
        {
            return new CrewSchedule
            {
                Id = payload.Id,
                ActiveFrom = payload.ActiveFrom,
                ActiveTo = payload.ActiveTo,
                NwkHoursMayVary = payload.NWKHoursMayVary,
                Watchkeeper = payload.Watchkeeper,
                Schedule = payload.Schedule.Select(s => new WeekSchedule
                {
                    Weekday = s.Weekday.ToDayOfTheWeek(),
                    WorkStates = s.WorkStates.Select(ws => new WorkState
                    {
                        StartTime = ws.StartTime,
                        EndTime = ws.EndTime,
                        Hours = ws.Hours,
                        State = ToTimingState(ws.State)
                    }).ToList(),
                    WorkTimings = s.WorkTimings.Select(wt => new WorkTiming
                    {
                        StartTime = wt.StartTime,
                        EndTime = wt.EndTime,
                        Hours = wt.Hours
                    }).ToList()
                }).ToList()
            };
        }

        /// <summary>
        /// Only Sleep becomes Rest; every other state maps to Duty.
        /// </summary>
        private static TimingState ToTimingState(this PriteTecTimingState timingState)
        {
            return timingState == PriteTecTimingState.Sleep
                ? TimingState.Rest
                : TimingState.Duty;
        }
    }
}
