/*
 * Formats dates as English-style text and converts weekday values into the DayOfTheWeek enum. Each
 * public Display method is a fixed set of flags passed to the private DisplayDate builder.
 * DisplayDate appends the weekday, the day with an ordinal suffix from GetSuffix, the month and
 * the year, in that order, and separates the parts with single spaces.
 */
using System;
using PriteTec.Api.Mobile.Client.Contracts;

namespace PriteTec.Core.Helpers
{
    public static class DateExtension
    {
        public static string DisplayFullDayMonth(this DateTime date)
        {
            // Produces the weekday, the day with its suffix and the full month name, such as
            // "Tuesday 22nd March", with no year.
            return DisplayDate(date, true, true, true, false, false, false);
        }

        public static string DisplayFullDayMonthYear(this DateTime date)
        {
            return DisplayDate(date, true, true, true, true, false, false);
        }

        public static string DisplayDayMonth(this DateTime date, bool isUpperCase = false)
        {
            // isUpperCase only changes the month part, giving "22nd MARCH" instead of "22nd
            // March".
            return DisplayDate(date,
                               false,
                               true, 
                               true,
                               false,
                               isUpperCase, false);
        }

        public static string DisplayDayMonthYear(this DateTime date, bool isUpperCase = false)
        {
            return DisplayDate(date,
                               false,
                               true,
                               true,
                               true,
                               isUpperCase, false);
        }

        public static string DisplayDayShortMonth(this DateTime date, bool isUpperCase = false)
        {
            // The "MMM" pattern gives an abbreviated month name, so its exact text depends on the
            // current culture.
            return DisplayDate(date, false, true, true, false, isUpperCase, true);
        }

        public static DayOfTheWeek ToDayOfTheWeek(this DateTime date)
        {
            // Values are matched member by member, so the numeric values of the two enums don't
            // need to agree. An int cast to DayOfWeek outside Sunday to Saturday reaches the
            // default branch and throws.
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Monday: return DayOfTheWeek.Monday;
                case DayOfWeek.Tuesday: return DayOfTheWeek.Tuesday;
                case DayOfWeek.Wednesday: return DayOfTheWeek.Wednesday;
                case DayOfWeek.Thursday: return DayOfTheWeek.Thursday;
                case DayOfWeek.Friday: return DayOfTheWeek.Friday;
                case DayOfWeek.Saturday: return DayOfTheWeek.Saturday;
                case DayOfWeek.Sunday: return DayOfTheWeek.Sunday;
                default: throw new InvalidCastException($"Invalid value: {date.DayOfWeek} can't be converted into a DayOfTheWeek type");
            }
        }

        public static DayOfTheWeek ToDayOfTheWeek(this Common.DayOfTheWeek dayOfWeek)
        {
            // Uses the same member-by-member mapping from the Common enum, and any undefined value
            // throws.
            switch (dayOfWeek)
            {
                case Common.DayOfTheWeek.Monday: return DayOfTheWeek.Monday;
                case Common.DayOfTheWeek.Tuesday: return DayOfTheWeek.Tuesday;
                case Common.DayOfTheWeek.Wednesday: return DayOfTheWeek.Wednesday;
                case Common.DayOfTheWeek.Thursday: return DayOfTheWeek.Thursday;
                case Common.DayOfTheWeek.Friday: return DayOfTheWeek.Friday;
                case Common.DayOfTheWeek.Saturday: return DayOfTheWeek.Saturday;
                case Common.DayOfTheWeek.Sunday: return DayOfTheWeek.Sunday;
                default: throw new InvalidCastException($"Invalid value: {dayOfWeek} can't be converted into a DayOfTheWeek type");
            }
        }

        /// <summary>
        /// The flags choose which parts appear. upperCase only affects the month, and isShortMonth
        /// picks between the abbreviated and full month names.
        /// </summary>
        static string DisplayDate(this DateTime date, 
            bool dayOfWeek, 
            bool day, 
            bool month, 
            bool year, 
            bool upperCase,
            bool isShortMonth)
        {
            var dateText = string.Empty;
            if (dayOfWeek)
            {
                // Uses the DayOfWeek enum name, so the weekday stays in English whatever the
                // culture, unlike the month name below.
                dateText += $"{date.DayOfWeek}";
            }
            if (day)
            {
                // A leading space is added only when a weekday already precedes the day.
                dateText += $"{ (String.IsNullOrEmpty(dateText) ? "": " ")}{date.Day}{GetSuffix(date)}";
            }
            if (month)
            {
                var monthType = isShortMonth ? "MMM" : "MMMM";
                // The lower-case branch always prepends a space. Every public caller sets day, so
                // text already comes before the month there.
                dateText += upperCase 
                    ? $"{(String.IsNullOrEmpty(dateText) ? "" : " ")}{date.ToString(monthType).ToUpper()}" 
                    : $" {date.ToString(monthType)}";
            }
            if (year)
            {
                // "yyyy" gives a four-digit year, which is always the last part.
                dateText += $"{(String.IsNullOrEmpty(dateText) ? "" : " ")}{date:yyyy}";
            }
            return dateText;
        }

        static string GetSuffix(DateTime date)
        {
            // The last digit picks the suffix, and 11, 12 and 13 are excluded so they fall through
            // to "th". For example, 1, 21 and 31 give "st", 22 gives "nd", and 13 gives "th".
            if (date.Day % 10 == 1 && date.Day != 11)
            {
                return "st";
            }
            else if (date.Day % 10 == 2 && date.Day != 12)
            {
                return "nd";
            }
            else if (date.Day % 10 == 3 && date.Day != 13)
            {
                return "rd";
            }
            else
            {
                return "th";
            }
        }
    }
}
