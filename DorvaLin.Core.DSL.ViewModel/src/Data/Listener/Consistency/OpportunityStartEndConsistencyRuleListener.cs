/*
 * Registers a listener for the GWOPPORTUNITY object type whose only rule is a
 * StartEndDateConsistencyRule over the StartDt and EndDt fields, built anew on each call.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency
{
  [CoreDataObjectListener("GWOPPORTUNITY", EditingOnly = true)]
  public class OpportunityStartEndConsistencyRuleListener : ConsistencyRuleListener
  {
    protected override IEnumerable<IConsistencyRule> CreateRules(Model.Data.IObjectTypeDefinition objectTypeDefinition)
    {
      yield return new StartEndDateConsistencyRule(FieldNames.StartDt, FieldNames.EndDt);
    }
  }
}
