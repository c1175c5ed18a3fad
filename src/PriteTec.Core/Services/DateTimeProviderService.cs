/*
 * Gives the current time from the system clock unless a fixed value has been set, and derives the
 * date, the minute-precision time of day, UTC and a rounded time from it. The rounding step comes
 * from settings and is fixed at construction.
 */
using System;
using PriteTec.Core.Helpers;

namespace PriteTec.Core.Services
{
    public class DateTimeProviderService : IDateTimeProviderService
    {
        private readonly long _intervalInSeconds;
        public const int HoursInADay = 24;
        public const int MinutesInAnHour = 60;
        public const int MinutesInADay = HoursInADay * MinutesInAnHour;
        private DateTime? _now;

        public DateTimeProviderService(ISettingsService settingsService)
        {
            // Multiplies the setting by 60, so a setting of 15 gives 900.
            _intervalInSeconds = settingsService.HourIntervalInMinutes * DateTimeProviderService.MinutesInAnHour;
        }

        public static TimeSpan Midnight => TimeSpan.FromHours(0);
        public static TimeSpan Midnight24 => TimeSpan.FromHours(24);

        public DateTime DateNow => Now.Date;

        /// <summary>
        /// Seconds and smaller units are dropped, so 14:07:59 gives 14:07:00.
        /// </summary>
        public TimeSpan TimeNow => new TimeSpan(Now.Hour, Now.Minute, 0);

        /// <summary>
        /// Once set, every derived property uses the fixed value. The setter takes a non-null
        /// DateTime, so it cannot bring back the system clock.
        /// </summary>
        public DateTime Now
        {
            get => _now ?? DateTime.Now;
            set => _now = value;
        }

        public DateTimeOffset UtcNow => Now.ToUniversalTime();

        public DateTime NowRounded => Now.Rounded(_intervalInSeconds);
    }
}
