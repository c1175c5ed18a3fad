/*
 * Copies the schedule of one source weekday onto the given weekdays.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PriteTec.Core.ViewModels;

public interface ICopySchedule
{
    DayOfWeek CopyFrom { get; }
    Task CopySchedule(IEnumerable<DayOfWeek> to);
}
