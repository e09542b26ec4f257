/*
 * Reads the group flag, parent group GUID and optional field straight from the opportunity
 * position's data object, so each property reflects the current field values when it is read.
 */
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public class OpportunityPositionTreeItem : PositionTreeItem
    {
        public override bool IsGroup => OpportunityPositionUtils.IsGroup(DependentCoreDataObject);

        /// <summary>
        /// Null marks a top-level position, which PositionTree places among RootItems.
        /// </summary>
        public override GUID GroupGuid => OpportunityPositionUtils.GetGroupGuid(DependentCoreDataObject);

        protected override ICoreField IsOptionalField => DependentCoreDataObject[FieldNames.OpportunityPosition.OptionalPosition];

        public OpportunityPositionTreeItem(IDependentCoreDataObject dependentCoreDataObject)
            : base(dependentCoreDataObject)
        {
        }
    }
}
