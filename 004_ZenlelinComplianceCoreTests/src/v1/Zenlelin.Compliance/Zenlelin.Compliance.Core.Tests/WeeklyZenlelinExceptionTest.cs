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
                var maxGap = 0;
                var currentGap= 0;
                for (int i = previousWeeklyZenlelinUsage.Length-1; i >=0; i --)
                {
                    if (previousWeeklyZenlelinUsage[i])
                    {
                        maxGap++;
                    }
                    else if(maxGap == 0)
                    {
                        currentGap++;
                    }
                    else
                    {
                        break;
                    }
                }

                if (currentGap > 0 && currentGap < 2 * maxGap)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
    }
}
