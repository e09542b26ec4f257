/*
 * Orders opportunity position tree items alphabetically by product name, using the current culture
 * and ignoring case, so "apple" and "Apple" compare equal. Prices and position creation come from
 * OpportunityPositionTreeBase.
 */
using System;
using DorvaLin.Core.Framework.Data.DependentObjects;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
	public class OpportunityPositionTreeOpen : OpportunityPositionTreeBase
	{
		public OpportunityPositionTreeOpen(IOpportunityPositionHelper opportunityPositionHelper, ICoreDependentObjects dependentObjects) : base(opportunityPositionHelper, dependentObjects)
		{
		}

		protected override int CompareItems(PositionTreeItem leftItem, PositionTreeItem rightItem)
		{
			return StringComparer.CurrentCultureIgnoreCase.Compare(GetPositionName(leftItem), GetPositionName(rightItem));
		}

		private string GetPositionName(PositionTreeItem item)
		{
			return item.DependentCoreDataObject[FieldNames.Opportunity.Position.ProductName].GetValue<string>();
		}
	}
}
