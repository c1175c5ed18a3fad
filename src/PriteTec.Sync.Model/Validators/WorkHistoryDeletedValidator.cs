/*
 * Validates a WorkHistoryDeleted with the shared IPayload rules and a strictly positive Id, so 0
 * and negative values fail.
 */
using FluentValidation;
using PriteTec.Sync.Model.Payloads;
using PriteTec.Sync.Model.Interfaces;

namespace PriteTec.Sync.Model.Validators
{
	public class WorkHistoryDeletedValidator : AbstractValidator<WorkHistoryDeleted>
	{
		public WorkHistoryDeletedValidator(IValidator<IPayload> payloadValidator)
		{
			this.RuleFor(entry => entry).SetValidator(payloadValidator);

			this.RuleFor(entry => entry.Id).GreaterThan(0);
		}
	}
}
