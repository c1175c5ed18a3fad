/*
 * Time helpers: rounding a DateTime up to an interval, printing spans as hour-minute strings, and
 * building the list of pickable times between a minimum and a maximum.
 */
using PriteTec.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriteTec.Core.Helpers
{
    public static class TimeExtension
    {
        /// <summary>
        /// Rounds up to the next multiple of the interval counted from midnight, and exact
        /// multiples stay as they are. Example: 10:07:30 with 900 gives ceil(36450/900) = 41, and
        /// 41 × 900 s is 10:15:00.
        /// </summary>
        public static DateTime Rounded(this DateTime dateTime, long intervalInSeconds)
        {
            return dateTime.Date.AddSeconds(Math.Ceiling((dateTime.TimeOfDay.TotalSeconds) / intervalInSeconds) * intervalInSeconds);
        }

        /// <summary>
        /// Days are folded into the hour count, so 1 day 2 h shows as 26. Math.Abs drops the sign,
        /// so -01:30 prints as 01:30:00.
        /// </summary>
        public static string DisplayHourMinuteSecond(this TimeSpan time)
        {
            return $"{Math.Abs(time.Days * 24 + time.Hours):00}:{Math.Abs(time.Minutes):00}:{Math.Abs(time.Seconds):00}";
        }

        public static string DisplayHourMinute(this TimeSpan time)
        {
            return $"{Math.Abs(time.Days * 24 + time.Hours):00}:{Math.Abs(time.Minutes):00}";
        }

        /// <summary>
        /// Unlike the padded formats, this keeps the sign and pads nothing, e.g. "26h 5m".
        /// </summary>
        public static string DisplayHourMinuteWithLabel(this TimeSpan time)
        {
            return $"{time.Days * 24 + time.Hours}h {time.Minutes}m";
        }

        public static string ToDisplayTime(this DateTime time)
        {
            return $"{Math.Abs(time.Hour):00}:{Math.Abs(time.Minute):00}";
        }

        public static TimeSpan ToEndOfDay(this TimeSpan time)
        {
            return time == DateTimeProviderService.Midnight ? DateTimeProviderService.Midnight24 : time;
        }

        /// <summary>
        /// Example with hourInterval 4, min 08:10, max 09:00, addFirst true and addLast false: the
        /// grid gives 08:15, 08:30 and 08:45, because the aligned max is dropped. Then 08:10 is
        /// prepended, and an off-grid selected 08:20 is inserted in order.
        /// </summary>
        public static List<TimeSpan> CalculateTimeRange(this TimeSpan min, TimeSpan max, TimeSpan selected, bool addFirst, bool addLast,
            int hourInterval)
        {
            var timeRanges = new List<TimeSpan>();

            var range = new
            {
                Start = min.TotalMinutes,
                End = max.TotalMinutes,
            };

            // Integer division: hourInterval 4 gives 15-minute steps, and 0 throws
            // DivideByZeroException.
            var minuteInterval = 60 / hourInterval;

            var first = range.Start;
            while (first % minuteInterval > 0)
            {
                first += minuteInterval - first % minuteInterval;
            }

            // An aligned min is skipped unless addFirst is set; an unaligned min is added
            // separately below.
            first = addFirst || range.Start % minuteInterval > 0 ? first : first + minuteInterval;

            var last = range.End;
            while (last % minuteInterval > 0)
            {
                last -= last % minuteInterval;
            }

            last = addLast || range.End % minuteInterval > 0 ? last : last - minuteInterval;

            for (var i = first; i <= last; i += minuteInterval)
            {
                timeRanges.Add(TimeSpan.FromMinutes(i));
            }

            if (range.Start % minuteInterval > 0 && addFirst)
            {
                timeRanges.Insert(0, TimeSpan.FromMinutes(min.TotalMinutes));
            }

            if (range.End % minuteInterval > 0 && addLast)
            {
                timeRanges.Insert(timeRanges.Count, TimeSpan.FromMinutes(max.TotalMinutes));
            }

            // Only an off-grid selection lying strictly between min and max is added, so the
            // current value stays pickable.
            if (selected.TotalMinutes % minuteInterval > 0 && selected.TotalMinutes > range.Start && selected.TotalMinutes < range.End && !timeRanges.Contains(selected))
            {
                timeRanges.Add(selected);
                timeRanges = timeRanges.OrderBy(t => t.TotalMinutes).ToList();
            }

            return timeRanges;
        }
    }
}
