/*
 * NC is a plain set of properties for one entry: its NCType, when it occurred, the span it covers
 * from start to end, and three flags, with no logic.
 */
using PriteTec.Core.Models.Constants;
using PriteTec.Core.Models.Enums;
using System;

namespace PriteTec.Core.Models.DataModels
{
    public class NC
    {
        public NCType NonConformityType { get; set; }
        public DateTime OccurredOn { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public bool Fatal { get; set; }
        public bool MinTotalSevenDayException { get; set; }
        public bool ZenlelinExceptionCandidate { get; set; }
    }
}
