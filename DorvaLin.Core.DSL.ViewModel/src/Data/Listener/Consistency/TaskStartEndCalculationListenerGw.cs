/*
 * Supplies the ConsistencyRuleListener base with one start/end/duration rule handler for task
 * objects; the attribute limits it to the Gw backend and to editing.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules;
using DorvaLin.Core.Framework.Data.Formatting.Duration;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency
{
    /// <summary>
    ///     Rules to fix task start/end/duration when it is saved in the GW backend.
    /// </summary>
    [CoreDataObjectListener("TASK", Backend = XrmBackend.Gw, EditingOnly = true)]
    public class TaskStartEndCalculationListenerGw : ConsistencyRuleListener
    {
        /// <summary>
        /// The converter is injected only to be handed on to the rule handler; the listener itself
        /// never calls it.
        /// </summary>
        private readonly IDurationConverter _durationConverter;

        public TaskStartEndCalculationListenerGw(IDurationConverter durationConverter)
        {
            _durationConverter = durationConverter;
        }

        protected override IEnumerable<IConsistencyRule> CreateRules(IObjectTypeDefinition objectTypeDefinition)
        {
            // Uses the generic StartDt, EndDt and Duration field names rather than task-specific
            // ones, and a one-day span where the phone call listener passes one minute.
            yield return new StartEndDurationDataObjectConsistencyRuleHandler(_durationConverter, objectTypeDefinition, FieldNames.StartDt, FieldNames.EndDt, FieldNames.Duration, TimeSpan.FromDays(1), true, false, false);
        }
    }
}
