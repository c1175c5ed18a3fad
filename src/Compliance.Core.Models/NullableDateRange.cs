/*
 * A period with a fixed start and an optional end, where a null end leaves it open.
 */
using System;

namespace Compliance.Core.Models;

public class NullableDateRange
{
    public DateTimeOffset StartDateTime { get; }
    public DateTimeOffset? EndDateTime { get; }

    public NullableDateRange(
        DateTimeOffset startDateTime, 
        DateTimeOffset? endDateTime)
    {
        // A null end skips the check. An end equal to the start is rejected, so a range always has
        // length.
        if (endDateTime is not null && endDateTime <= startDateTime)
            throw new ArgumentException("Expected end date to be after start date.", nameof(endDateTime));

        StartDateTime = startDateTime;
        EndDateTime = endDateTime;
    }
}
