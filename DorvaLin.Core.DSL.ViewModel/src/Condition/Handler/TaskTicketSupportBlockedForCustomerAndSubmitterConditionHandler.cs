/*
 * Decides a ticket condition that holds only when each linked party of the task, customer and
 * submitter, is blocked for support and at least one of them is set. Inherited helpers resolve
 * each link to its target object and test whether it is blocked; this class only defines how the
 * two results combine.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    [HandlerForCondition("smartdesign.ticket.supportBlockedForCustomerAndSubmitterCondition")]
    public class TaskTicketSupportBlockedForCustomerAndSubmitterConditionHandler : TaskTicketSupportBlockedConditionHandlerBase
    {
        #region Constructors

        /// <summary>
        /// Forwards both dependencies to the base handler; this class keeps no state of its own.
        /// </summary>
        public TaskTicketSupportBlockedForCustomerAndSubmitterConditionHandler(IDataObjectRepository dataObjectRepository, IMainThreadDispatcher mainThreadDispatcher) : base(dataObjectRepository, mainThreadDispatcher)
        {

        }

        #endregion

        #region Protected methods

        protected override async Task<bool> CalculateConditionResultAsync(ICoreDataObject coreDataObject)
        {
            //Customer/Submitter validation only happens when both are set
            var customerObject = await GetLinkFieldTargetCoreDataObjectAsync(coreDataObject, FieldNames.Task.CustomerLink).ConfigureAwait(false);
            // A missing customer does not fail the condition, so the submitter alone then decides
            // it.
            if (customerObject != null)
            {
                // An unblocked customer ends the check as false before the submitter link is even
                // resolved.
                if (!await IsBlockedForSupportAsync(customerObject).ConfigureAwait(false))
                {
                    return false;
                }
            }

            var submitterObject = await GetLinkFieldTargetCoreDataObjectAsync(coreDataObject, FieldNames.Task.SubmitterLink).ConfigureAwait(false);
            if (submitterObject != null)
            {
                // A blocked customer with an unblocked submitter still yields false here.
                if (!await IsBlockedForSupportAsync(submitterObject).ConfigureAwait(false))
                {
                    return false;
                }
            }

            // Reached when each set party is blocked, e.g. a blocked customer and no submitter
            // gives true; with no party set at all the result is false.
            return customerObject != null || submitterObject != null;
        }

        #endregion
    }
}
