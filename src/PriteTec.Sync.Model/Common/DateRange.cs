/*
 * Carries a start and end DateTime; nothing checks that FromDate precedes ToDate.
 */
using System;

namespace PriteTec.Sync.Model.Common
{
    public class DateRange
    {
        public DateTime FromDate
        {
            get;
            set;
        }

        public DateTime ToDate
        {
            get;
            set;
        }
    }

}
