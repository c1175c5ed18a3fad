/*
 * A date range whose end must be given, checked by the base constructor.
 */
using System;

namespace Compliance.Core.Models;

public class DateRange : NullableDateRange
{
    public DateRange(
        DateTimeOffset startDateTime, 
        DateTimeOffset endDateTime) : base(startDateTime, endDateTime) { }
}
