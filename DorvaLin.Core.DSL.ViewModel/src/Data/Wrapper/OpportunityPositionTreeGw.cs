/*
 * Orders opportunity position tree items by ascending PositionInGroup number. Price totals and
 * position creation come from OpportunityPositionTreeBase.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data.DependentObjects;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
	public class OpportunityPositionTreeGw : OpportunityPositionTreeBase
	{
		public OpportunityPositionTreeGw(IOpportunityPositionHelper opportunityPositionHelper, ICoreDependentObjects dependentObjects) : base(opportunityPositionHelper, dependentObjects)
		{
		}

		protected override int CompareItems(PositionTreeItem leftItem, PositionTreeItem rightItem)
		{
			return Comparer<int>.Default.Compare(GetPositionInGroup(leftItem), GetPositionInGroup(rightItem));
		}

		private int GetPositionInGroup(PositionTreeItem item)
		{
			return item.DependentCoreDataObject[FieldNames.Opportunity.Position.PositionInGroup].GetValue<int>();
		}
	}
}
