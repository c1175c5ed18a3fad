/*
 * Supplies the current time through an interface; Now is settable, unlike the other members.
 */
using System;

namespace PriteTec.Core.Services;

public interface IDateTimeProviderService
{
    DateTime Now { get; set; }
    DateTimeOffset UtcNow { get; }
    DateTime DateNow { get; }
    TimeSpan TimeNow { get; }
    DateTime NowRounded { get; }
}
