/*
 * Plain data for one test date's non-conformities, nested in HourRecordUpdate; the NonConformities
 * list starts null.
 */
using System;
using System.Collections.Generic;
using PriteTec.Sync.Model.Common;

namespace PriteTec.Sync.Model.Payloads
{
    public class NonComplianceInfo
    {
        public DateTime TestDate { get; set; }
        public ICollection<NonConformity> NonConformities { get; set; }
        public DateTime Modified { get; set; }
    }
}
