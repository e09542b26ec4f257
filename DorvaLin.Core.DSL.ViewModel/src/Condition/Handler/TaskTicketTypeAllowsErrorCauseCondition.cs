/*
 * Condition handler that is true when a task's ticket type is one of the session's ticket types
 * configured to allow an error cause. Fields names the ticket type as the only field it listens
 * to.
 */
using System.Linq;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    [HandlerForCondition("de.zaldetor.smartdesign.app.ticket.conditions.TicketTypeAllowsErrorCauseCondition")]
	public class TaskTicketTypeAllowsErrorCauseCondition : FieldListeningConditionHandlerBase
	{
		private readonly ISession _session;

        protected override System.Collections.Generic.IEnumerable<FieldName> Fields { get; } = new FieldName[]
        {
            FieldNames.Task.TicketType
        };

        public TaskTicketTypeAllowsErrorCauseCondition(ISession session)
        {
	        _session = session;
        }

        protected override bool CalculateConditionResult(ICoreDataObject coreDataObject, IProgressTracker progressTracker)
        {
	        var value = coreDataObject[FieldNames.Task.TicketType].GetValue<DorvaLin.Core.Framework.Data.ValueType.ISuggestedValue>();

            // Only the first entry of the suggested value is compared. A missing value, an empty
            // value list or a null first entry gives false.
            var valueKeyLanguage = value?.Values?.FirstOrDefault();
            if (valueKeyLanguage == null)
            {
                return false;
            }

            // The entry is compared by its database-language string. A missing Ticket section or
            // type collection also gives false.
            return _session.Settings.Ticket?.TicketTypesWithErrorCause?.ContainsValue(valueKeyLanguage.GetDatabaseLanguageValue<string>()) ?? false;
        }
    }
}
