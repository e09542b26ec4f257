/*
 * Supplies one rule for project objects during editing: a StartEndDateConsistencyRule over the
 * project start and end date fields, with no duration field and no converter, unlike the phone
 * call and task listeners.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency
{
    [CoreDataObjectListener("PROJECT", EditingOnly = true)]
    public class ProjectStartEndConsistencyRuleListener : ConsistencyRuleListener
    {
        protected override IEnumerable<IConsistencyRule> CreateRules(IObjectTypeDefinition objectTypeDefinition)
        {
            yield return new StartEndDateConsistencyRule(FieldNames.Project.StartDt, FieldNames.Project.EndDt);
        }
    }
}
