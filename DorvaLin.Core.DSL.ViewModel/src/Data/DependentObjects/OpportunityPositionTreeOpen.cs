/*
 * Orders opportunity positions in the tree alphabetically by product name, using the current
 * culture and ignoring case, and adds no subscriptions of its own.
 */
using System;
using DomainEntity = LorleRix.DomainEntity;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public class OpportunityPositionTreeOpen : OpportunityPositionTreeBase
    {
        #region Constructor

        public OpportunityPositionTreeOpen(ISession session, ICoreDependentObjects dependentObjects) : base(session, dependentObjects)
        {
        }

        #endregion
        #region Comparison

        protected override int CompareItems(IPositionTreeItem leftItem, IPositionTreeItem rightItem)
        {
            string leftPosition = GetPositionName(leftItem);
            string rightPosition = GetPositionName(rightItem); ;

            // Case is ignored, so names such as "bolt" and "Bolt" compare as equal, and a null
            // name sorts before any non-null one.
            return StringComparer.CurrentCultureIgnoreCase.Compare(leftPosition, rightPosition);
        }

        private string GetPositionName(IPositionTreeItem item)
        {
            return item.DependentCoreDataObject[DomainEntity.FieldNames.OpportunityPosition.ProductName].GetValue<string>();
        }

        #endregion
    }
}
