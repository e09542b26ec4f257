/*
 * Holds when a task has no submitter, depending only on the Submitter field it lists.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    [HandlerForCondition("de.zaldetor.garritor.app.ticket.conditions.SubmitterDisallowsTicketCommunicationCondition")]
    public class TaskTicketSubmitterDisallowsTicketCommunicationCondition : FieldListeningConditionHandlerBase
    {
        protected override bool CalculateConditionResult(ICoreDataObject coreDataObject, IProgressTracker progressTracker)
        {
            // Both null and empty strings count as no submitter, but a submitter of " " is not
            // empty, so the condition fails for it. The data object and field are dereferenced
            // without null checks.
            return string.IsNullOrEmpty(coreDataObject[FieldNames.Task.Submitter].GetValue<string>());
        }

        protected override IEnumerable<FieldName> Fields { get; } = new[]
                                                                    {
                                                                        FieldNames.Task.Submitter
                                                                    };
    }
}
