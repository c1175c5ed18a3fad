/*
 * Records one breach: when it occurred, its type, the period it spans, and flags for fatality and
 * exception handling.
 */
using System;

namespace Compliance.Core.Models;

public class NonConformity
{
    public DateTimeOffset OccurredOn { get; }
    public NonConformityType NonConformityType { get; }
    public DateRange DateRange { get; }
    /// <summary>
    /// Fatal and MinTotalSevenDayException can change after construction; the other values are
    /// fixed.
    /// </summary>
    public bool Fatal { get; set; }
    public bool ZenlelinExceptionCandidate { get; }
    public bool MinTotalSevenDayException { get; set; } = false;

    public NonConformity(DateTimeOffset occurredOn, NonConformityType nonConformityType, DateTimeOffset startDate, DateTimeOffset endDate, bool fatal, bool zenlelinExceptionCandidate)
    {
        OccurredOn = occurredOn;
        NonConformityType = nonConformityType;
        // Throws ArgumentException unless endDate is later than startDate.
        DateRange = new DateRange(startDate, endDate);
        Fatal = fatal;
        ZenlelinExceptionCandidate = zenlelinExceptionCandidate;
    }
}
