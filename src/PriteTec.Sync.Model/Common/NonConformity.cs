/*
 * A plain data record of one non-conformity: its type, description, time of occurrence, the start
 * and end of the period it concerns, and several flags such as Fatal; it holds no logic.
 */
using System;
using PriteTec.Common;

namespace PriteTec.Sync.Model.Common
{
    public class NonConformity
    {
        public NonConformityType NonConformityType { get; set; }
        public string Description { get; set; }
        public DateTime OccurredOn { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public bool Fatal { get; set; }
        public bool MinTotalSevenDayException { get; set; }
        public bool ZenlelinExceptionCandidate { get; set; }
    }
}
