/*
 * Payload carrying one work history entry: its id, active span, state, place of work, rank, notes
 * and modified stamp. WorkHistoryUpdatedValidator checks that its ids are positive and that its
 * dates carry no time of day.
 */
using System;
using PriteTec.Common;
using PriteTec.Common.Extensions;
using PriteTec.Sync.Model.Validators;

namespace PriteTec.Sync.Model.Payloads
{
    public class WorkHistoryUpdated: BasePayload
    {
        public int Id { get; set; }
        public DateTime ActiveFrom { get; set; }
        public DateTime? ActiveTo { get; set; }
        public WorkHistoryState State { get; set; }
        /// <summary>
        /// Computed from State through GetDescription on each read; it has no setter, so it follows
        /// State.
        /// </summary>
        public string StateDescription => State.GetDescription();
        public int PlaceOfWorkId { get; set; }
        public string PlaceOfWork { get; set; }
        public int RankId { get; set; }
        public string Rank { get; set; }
        public string Notes { get; set; }
        public DateTime Modified { get; set; }

        public WorkHistoryUpdated() : base(new WorkHistoryUpdatedValidator(new PayloadValidator()))
        {

        }
    }
}
