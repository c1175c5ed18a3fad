/*
 * Holds one calendar day cell for display: its day number, color and NC list. Text shows the
 * number only when Day is 1 or more, and is empty otherwise.
 */
using System.Collections.Generic;
using PriteTec.Core.Models.DataModels;

namespace PriteTec.Core.ViewModels
{
    public class DisplayDay
    {
        public int Day { get; set; }

        public string Text
        {
            get
            {
                if (Day >= 1)
                {
                    return Day.ToString();
                }

                return string.Empty;
            }
        }

        public System.Drawing.Color Color { get; set; }

        public List<NC> NCs { get; set; }
    }
}
