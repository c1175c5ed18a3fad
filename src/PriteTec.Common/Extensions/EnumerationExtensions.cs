/*
 * Returns an enum value's DescriptionAttribute text, or its member name when there is none; e.g.
 * WorkHistoryState.OffPay gives "Off Pay".
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace PriteTec.Common.Extensions
{
    public static class EnumerationExtensions
    {
        public static string GetDescription(this Enum value)
        {
            // An undefined value such as (Severity)5 finds no member and returns "5".
            return value
                .GetType()
                .GetMember(value.ToString())
                .FirstOrDefault()
                ?.GetCustomAttribute<DescriptionAttribute>()
                ?.Description
                ?? value.ToString();
        }
    }
}
