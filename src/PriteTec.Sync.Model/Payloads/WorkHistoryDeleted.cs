/*
 * Payload identifying a deleted work history entry by Id, checked by a
 * WorkHistoryDeletedValidator.
 */
using PriteTec.Sync.Model.Validators;

namespace PriteTec.Sync.Model.Payloads
{
    public class WorkHistoryDeleted: BasePayload
    {
        public int Id { get; set; }

        public WorkHistoryDeleted() : base(new WorkHistoryDeletedValidator(new PayloadValidator()))
        {

        }
    }
}
