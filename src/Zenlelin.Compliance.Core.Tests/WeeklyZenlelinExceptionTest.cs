/*
 * Returns true only when the last three flags (or all of them, if fewer) hold under two trues and
 * any trailing run of falses is at least twice the run of trues just before it.
 */
using System;
using System.Linq;

namespace Zenlelin.Compliance.Core.Tests
{
    public class WeeklyZenlelinExceptionTest
    {
        public bool Calculate(bool[] previousWeeklyZenlelinUsage)
        {
            var lastThreeDays = 3;
            var lastTimeItWasIncluded =  previousWeeklyZenlelinUsage.Length - lastThreeDays < 0 ? 0 : previousWeeklyZenlelinUsage.Length - lastThreeDays ;
            if (previousWeeklyZenlelinUsage[lastTimeItWasIncluded..]
                .Where(m => m).Count() < 2)
            {
                var exceptionSectionCount = 0;
                var restSectionCount= 0;
                // Walks backwards: falses count as rest until the first true, then trues count
                // until the next false stops the walk.
                for (int i = previousWeeklyZenlelinUsage.Length-1; i >=0; i --)
                {
                    if (previousWeeklyZenlelinUsage[i])
                    {
                        exceptionSectionCount++;
                    }
                    else if(exceptionSectionCount == 0)
                    {
                        restSectionCount++;
                    }
                    else
                    {
                        break;
                    }
                }

                // Example: an array ending false,true,false gives rest 1 and exception 1, so
                // false; an empty array gives rest 0 and true.
                if (restSectionCount > 0 && restSectionCount < 2 * exceptionSectionCount)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
    }
}
