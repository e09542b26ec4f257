/*
 * Tree item for opportunity positions, naming the position fields that hold the group flag and the
 * group GUID for the base item.
 */
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
	public class PositionTreeItem : HierarchicalDependentObjectTreeItem
	{
		protected override FieldName IsGroupFieldName => FieldNames.Opportunity.Position.IsGroup;

		protected override FieldName GroupGuidFieldName => FieldNames.Opportunity.Position.GroupGuid;

		public PositionTreeItem(IDependentCoreDataObject dependentCoreDataObject) : base(dependentCoreDataObject)
		{
		}
	}
}
