/*
 * Keeps an event's start and end consistent while it is edited. It does this by supplying its
 * consistency-rule base listener with a single start/end date rule bound to the Event Start and
 * End fields.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency;
using DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("EVENT", EditingOnly = true)]
    public class EventStartEndCalculationListener : ConsistencyRuleListener
    {
        protected override IEnumerable<IConsistencyRule> CreateRules(IObjectTypeDefinition objectTypeDefinition)
        {
            // Only one rule is yielded, and it ignores the passed definition, so every editing
            // event object gets the same start/end pairing.
            yield return new StartEndDateConsistencyRule(FieldNames.Event.Start, FieldNames.Event.End);
        }
    }
}
