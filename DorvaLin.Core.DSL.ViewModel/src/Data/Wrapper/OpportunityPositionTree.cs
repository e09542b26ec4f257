/*
 * Keeps an opportunity's position tree and the opportunity's OPPTOTALAMOUNT in step. Each rebuild
 * detaches the price handlers from the old items, rebuilds, recalculates, and then attaches a
 * handler to the TOTALPRICE field of every dependent object. A price change in any position
 * therefore triggers a full recalculation. The recalculation walks the tree, skips optional items,
 * writes each group's subtotal into the group's own TOTALPRICE and stores the sum on the parent.
 * New positions are created through the helper and numbered by the current count of root items.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using LorleRix.DomainEntity;
using JetBrains.Annotations;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
    public class OpportunityPositionTree : HierarchicalDependentObjectTree<PositionTreeItem>, IOpportunityPositionTree
    {
        private readonly IOpportunityPositionHelper _opportunityPositionHelper;

        /// <summary>
        /// True while RecalculateTotalPrice runs. Group subtotal writes can fire
        /// ItemTotalPriceChanged, since groups are registered too, and this guard stops each from
        /// starting another recalculation.
        /// </summary>
        private bool _priceCalculationInProgress;

        protected override ObjectTypeName DependentObjectTypeName => ObjectTypeNames.OpportunityPosition;

        public OpportunityPositionTree(IOpportunityPositionHelper opportunityPositionHelper, ICoreDataObject opportunityCoreDataObject)
            : base(opportunityCoreDataObject)
        {
            _opportunityPositionHelper = opportunityPositionHelper;
        }

        protected override void BuildTree()
        {
            // Runs before the base rebuild so the handlers are removed from the items the tree has
            // held so far.
            UnregisterFromItemTotalPriceChanges();

            base.BuildTree();

            // Recalculating before registering means the group subtotal writes made here reach no
            // handler.
            RecalculateTotalPrice();

            RegisterToItemTotalPriceChanges();
        }

        private void UnregisterFromItemTotalPriceChanges()
        {
            UnregisterFromItemTotalPriceChangesForPositionItems(RootItems);
        }

        /// <summary>
        /// Group rows are unsubscribed as well as every leaf child, since registration covers
        /// all dependent objects.
        /// </summary>
        private void UnregisterFromItemTotalPriceChangesForPositionItems(List<HierarchicalDependentObjectTreeItem> positionItems)
        {
            foreach (var positionItem in positionItems)
            {
                if (positionItem.IsGroup)
                {
                    GetTotalPriceField(positionItem).ValueChanged -= ItemTotalPriceChanged;
                    UnregisterFromItemTotalPriceChangesForPositionItems(positionItem.Children);
                    continue;
                }

                GetTotalPriceField(positionItem).ValueChanged -= ItemTotalPriceChanged;
            }
        }

        private void RegisterToItemTotalPriceChanges()
        {
            // Walks the flat list of dependent objects, so groups and leaves at every depth are
            // covered without recursion.
            foreach (var coreDataObject in DependentCoreDataObjects)
                GetTotalPriceField(coreDataObject).ValueChanged += ItemTotalPriceChanged;
        }

        private void ItemTotalPriceChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (_priceCalculationInProgress)
                return;

            RecalculateTotalPrice();
        }

        public void RecalculateTotalPrice()
        {
            _priceCalculationInProgress = true;
            // The finally block clears the flag even if a field write throws, so later price
            // changes are still handled.
            try
            {
                var totalPrice = CalculateTotalPriceForPositionItems(RootItems);
                ParentCoreDataObject["OPPTOTALAMOUNT"].SetValue(totalPrice);
            }
            finally
            {
                _priceCalculationInProgress = false;
            }
        }

        private decimal CalculateTotalPriceForPositionItems(IEnumerable<HierarchicalDependentObjectTreeItem> positionItems)
        {
            // Example: leaves priced 10 and 5 plus a group holding 3 and an optional 7 give 10 + 5
            // + 3 = 18, and the group's TOTALPRICE becomes 3.
            decimal totalPrice = default(decimal);
            foreach (var positionItem in positionItems)
            {
                // An optional group is skipped whole, so its stored subtotal is not refreshed
                // either.
                if (positionItem.IsOptional)
                    continue;

                if (positionItem.IsGroup)
                    totalPrice += CalculateTotalPriceForPositionGroup(positionItem);
                else
                    totalPrice += GetPriceForPositionItem(positionItem);
            }

            return totalPrice;
        }

        private decimal CalculateTotalPriceForPositionGroup(HierarchicalDependentObjectTreeItem positionItem)
        {
            var totalPrice = CalculateTotalPriceForPositionItems(positionItem.Children);
            GetTotalPriceField(positionItem).SetValue<decimal?>(totalPrice);

            return totalPrice;
        }

        private decimal GetPriceForPositionItem(HierarchicalDependentObjectTreeItem positionItem)
        {
            // A position without a price counts as zero.
            return GetTotalPriceField(positionItem).GetValue<decimal?>() ?? 0.0M;
        }

        private ICoreField GetTotalPriceField(HierarchicalDependentObjectTreeItem positionItem)
        {
            return GetTotalPriceField(positionItem.DependentCoreDataObject);
        }

        private ICoreField GetTotalPriceField(ICoreDataObject coreDataObject)
        {
            return coreDataObject["TOTALPRICE"];
        }

        public void AddPositionItemFromProduct([NotNull] ICoreDataObject productCoreDataObject, [CanBeNull] Action<IDependentCoreDataObject> positionAddedCallback, decimal quantity = 1)
        {
            // The position joins the tree only in the helper's callback, after which the caller's
            // optional callback runs.
            _opportunityPositionHelper.CreateNewPositionFromProduct(ParentCoreDataObject, productCoreDataObject, position => OnPositionItemFromProductAdded(positionAddedCallback, position), quantity);
        }

        private void OnPositionItemFromProductAdded(Action<IDependentCoreDataObject> positionAddedCallback, IDependentCoreDataObject position)
        {
            // Takes the number of root items before the add, so a tree with 3 root items gives the
            // new position 3.
            position["POSITIONINGROUP"].SetValue(RootItems.Count);
            AddDependentObject(position);
            positionAddedCallback?.Invoke(position);
        }

        public IDependentCoreDataObject CreateNewPositionCoreDataObject()
        {
            var result = _opportunityPositionHelper.CreateNewPosition(ParentCoreDataObject);
            // Numbered the same way as product positions, but this position is not added to the
            // tree here.
            result["POSITIONINGROUP"].SetValue(RootItems.Count);
            return result;
        }

        public override void Dispose()
        {
            // Handlers are detached before the base disposal runs.
            UnregisterFromItemTotalPriceChanges();

            base.Dispose();
        }
    }
}
