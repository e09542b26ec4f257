/*
 * Decides whether a task's ticket is blocked for support by testing exactly one party: the linked
 * customer when one is set, otherwise the linked submitter. Resolving links and the blocked test
 * come from inherited helpers; only the choice of party is defined here.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    [HandlerForCondition("smartdesign.ticket.supportBlockedForCustomerCondition")]
    public class TaskTicketSupportBlockedForCustomerConditionHandler : TaskTicketSupportBlockedConditionHandlerBase
    {
        #region Constructors

        public TaskTicketSupportBlockedForCustomerConditionHandler(IDataObjectRepository dataObjectRepository, IMainThreadDispatcher mainThreadDispatcher) : base(dataObjectRepository, mainThreadDispatcher)
        {

        }

        #endregion

        #region Protected methods

        protected override async Task<bool> CalculateConditionResultAsync(ICoreDataObject coreDataObject)
        {
            //Customer has precedence in case Submitter is defined
            var customerObject = await GetLinkFieldTargetCoreDataObjectAsync(coreDataObject, FieldNames.Task.CustomerLink).ConfigureAwait(false);
            if (customerObject != null)
            {
                // The customer's state is final, e.g. an unblocked customer with a blocked
                // submitter gives false.
                return await IsBlockedForSupportAsync(customerObject).ConfigureAwait(false);
            }

            // The submitter link is resolved only when no customer is linked.
            var submitterObject = await GetLinkFieldTargetCoreDataObjectAsync(coreDataObject, FieldNames.Task.SubmitterLink).ConfigureAwait(false);
            if (submitterObject != null)
            {
                return await IsBlockedForSupportAsync(submitterObject).ConfigureAwait(false);
            }

            // With neither party linked, the ticket is treated as not blocked.
            return false;
        }

        #endregion
    }
}
