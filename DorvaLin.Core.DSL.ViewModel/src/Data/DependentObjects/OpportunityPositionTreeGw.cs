/*
 * Orders opportunity positions in the tree by their number within a group. Beyond the changes the
 * base class already watches, it also rebuilds the tree whenever a position's group changes.
 * Subscribing and unsubscribing mirror each other, so a position drops its group handler when it
 * is unregistered.
 */
using System.Collections.Generic;
using DomainEntity = LorleRix.DomainEntity;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public class OpportunityPositionTreeGw : OpportunityPositionTreeBase
    {
        #region Constructor

        public OpportunityPositionTreeGw(ISession session, ICoreDependentObjects dependentObjects) :base(session, dependentObjects)
        {
            
        }

        #endregion

        #region Protected Methods

        protected override void RegisterToPositionChanges(IDependentCoreDataObject positionCoreDataObject)
        {
            base.RegisterToPositionChanges(positionCoreDataObject);
            // A change of group rebuilds the tree, so the group field gets its own handler on top
            // of the base subscriptions.
            positionCoreDataObject[DomainEntity.FieldNames.OpportunityPosition.GroupGuid].ValueChanged +=
                OnPositionGroupChanged;
        }

        protected override void UnregisterFromPositionChanges(IDependentCoreDataObject positionCoreDataObject)
        {
            // The group handler is removed before the base unregisters, which reverses the order
            // used when registering.
            positionCoreDataObject[DomainEntity.FieldNames.OpportunityPosition.GroupGuid].ValueChanged -=
                OnPositionGroupChanged;
            base.UnregisterFromPositionChanges(positionCoreDataObject);
        }

        #endregion

        #region Event Handlers

        private void OnPositionGroupChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // The rebuild is passed to the event's deferral instead of running directly inside the
            // handler.
            eventArgs.ExecuteDeferral(BuildTreeAsync);
        }

        #endregion

        #region Comparison

        protected override int CompareItems(IPositionTreeItem leftItem, IPositionTreeItem rightItem)
        {
            int leftPosition = GetPositionInGroup(leftItem);
            int rightPosition = GetPositionInGroup(rightItem);;

            return Comparer<int>.Default.Compare(leftPosition, rightPosition);
        }

        private int GetPositionInGroup(IPositionTreeItem item)
        {
            // A position with no value in its group counts as 0. For values null and 2, the null
            // one becomes 0, and comparing 0 with 2 gives a negative result, so it sorts first.
            return OpportunityPositionUtils.GetPositionInGroup(item.DependentCoreDataObject) ?? 0;
        }

        #endregion
    }
}
