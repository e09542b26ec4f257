/*
 * Decides whether a task's submitter alone is blocked for support: the linked submitter must be
 * blocked, while the linked customer must be absent or unblocked.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    [HandlerForCondition("smartdesign.ticket.supportBlockedForSubmitterCondition")]
    public class TaskTicketSupportBlockedForSubmitterConditionHandler : TaskTicketSupportBlockedConditionHandlerBase
    {
        public TaskTicketSupportBlockedForSubmitterConditionHandler(IDataObjectRepository dataObjectRepository, IMainThreadDispatcher mainThreadDispatcher)
            : base(dataObjectRepository, mainThreadDispatcher)
        {
        }

        protected override async Task<bool> CalculateConditionResultAsync(ICoreDataObject coreDataObject)
        {
            var submitter = await GetLinkFieldTargetCoreDataObjectAsync(coreDataObject, FieldNames.Task.SubmitterLink);
            // A missing or unblocked submitter returns false at once, so the customer link is
            // never resolved.
            if (submitter == null || !await IsBlockedForSupportAsync(submitter))
            {
                return false;
            }

            var customer = await GetLinkFieldTargetCoreDataObjectAsync(coreDataObject, FieldNames.Task.CustomerLink);
            if (customer == null)
            {
                // With no linked customer, the blocked submitter alone makes the result true.
                return true;
            }
            // A blocked customer makes the result false, even though the submitter is blocked.
            return !await IsBlockedForSupportAsync(customer);
        }
    }
}
