/*
 * Keeps the parent opportunity's TotalAmount field equal to the summed prices of its position
 * tree. After each tree build it walks the tree from RootItems and writes the sum to the parent
 * object. It also rewrites each counted group's stored total. Changes to a position's total price
 * or optional flag start a new calculation through the handlers this class registers. A flag
 * blocks nested runs while the calculation writes fields. A session setting can turn the
 * calculation off.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public abstract class OpportunityPositionTreeBase : PositionTree, IOpportunityPositionTree
    {
        /// <summary>
        /// Only read for the opportunity settings that can switch the calculation off.
        /// </summary>
        private readonly ISession _session;

        /// <summary>
        /// True only while RecalculateTotalPrice runs, so ValueChanged events raised by its own
        /// writes do not start a nested recalculation.
        /// </summary>
        private bool _priceCalculationInProgress;

        protected OpportunityPositionTreeBase(ISession session, ICoreDependentObjects dependentObjects)
            : base(dependentObjects)
        {
            _session = session;
        }

        protected override async Task BuildTreeAsync()
        {
            // This override also runs on every rebuild triggered by collection changes, so the
            // total is recalculated after each add or remove.
            await base.BuildTreeAsync();

            RecalculateTotalPrice();
        }

        protected override PositionTreeItem CreateTreeItem(IDependentCoreDataObject dependentCoreDataObject, IReadOnlyList<IDependentCoreDataObject> allDependentObjects)
        {
            // Every data object becomes an opportunity item; whether it is a group is decided by
            // the item itself from its fields.
            return new OpportunityPositionTreeItem(dependentCoreDataObject);
        }

        private void RecalculateTotalPrice()
        {
            // Missing opportunity settings count as enabled; when disabled, the stored TotalAmount
            // keeps whatever value it had.
            if (_session.Settings.Opportunity?.DisableOpportunityCalculation ?? false)
            {
                return;
            }

            // The flag is cleared in finally, so an exception from SetValue cannot leave later
            // field changes permanently ignored.
            _priceCalculationInProgress = true;
            try
            {
                var totalPrice = CalculateTotalPriceForPositionItems(RootItems);

                DependentObjects.Parent[FieldNames.Opportunity.TotalAmount].SetValue(totalPrice);
            }
            finally
            {
                _priceCalculationInProgress = false;
            }
        }

        private decimal CalculateTotalPriceForPositionItems(IEnumerable<IPositionTreeItem> positionItems)
        {
            var childrenTotalPrice = default(decimal);

            foreach (var childItem in positionItems)
            {
                // An optional item is skipped with its whole subtree, so nothing below it counts
                // and, for a group, its stored total is not rewritten.
                if (childItem.IsOptional)
                {
                    continue;
                }

                if (childItem.IsGroup)
                {
                    childrenTotalPrice += CalculateTotalPriceForPositionGroup(childItem);
                }
                else
                {
                    childrenTotalPrice += GetPriceForPositionItem(childItem);
                }
            }

            return childrenTotalPrice;
        }

        private decimal CalculateTotalPriceForPositionGroup(IPositionTreeItem positionItem)
        {
            // Group totals are built bottom-up: nested groups are summed and written before the
            // enclosing group adds them.
            var groupTotalPrice = CalculateTotalPriceForPositionItems(positionItem.Children);

            // A group's stored total price is overwritten with the sum of its non-optional
            // children. Group total prices have no change handlers, so this write does not trigger
            // another recalculation.
            positionItem.DependentCoreDataObject[FieldNames.OpportunityPosition.TotalPrice].SetValue((decimal?) groupTotalPrice);

            return groupTotalPrice;
        }

        private decimal GetPriceForPositionItem(IPositionTreeItem positionItem)
        {
            // A null price counts as zero.
            var itemTotalPrice = positionItem.DependentCoreDataObject[FieldNames.OpportunityPosition.TotalPrice].GetValue<decimal?>().GetValueOrDefault();

            // A non-group item with children adds their totals to its own, e.g. price 10 with
            // children 3 and optional 5 gives 13.
            if (positionItem.Children.Any())
            {
                itemTotalPrice += CalculateTotalPriceForPositionItems(positionItem.Children);
            }

            return itemTotalPrice;
        }

        protected override void RegisterToPositionChanges(IDependentCoreDataObject positionCoreDataObject)
        {
            // A group's total price is not watched because it is written by the calculation
            // itself; its optional flag is, as it decides whether the group counts.
            if (!OpportunityPositionUtils.IsGroup(positionCoreDataObject))
            {
                positionCoreDataObject[FieldNames.OpportunityPosition.TotalPrice].ValueChanged += OnFieldValueAffectingTotalPriceChanged;
            }

            // Optional-flag changes are watched on groups and non-groups alike.
            positionCoreDataObject[FieldNames.OpportunityPosition.OptionalPosition].ValueChanged += OnFieldValueAffectingTotalPriceChanged;
        }

        protected override void UnregisterFromPositionChanges(IDependentCoreDataObject positionCoreDataObject)
        {
            if (!OpportunityPositionUtils.IsGroup(positionCoreDataObject))
            {
                positionCoreDataObject[FieldNames.OpportunityPosition.TotalPrice].ValueChanged -= OnFieldValueAffectingTotalPriceChanged;
            }

            positionCoreDataObject[FieldNames.OpportunityPosition.OptionalPosition].ValueChanged -= OnFieldValueAffectingTotalPriceChanged;
        }

        private void OnFieldValueAffectingTotalPriceChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // Changes raised while a calculation is running are ignored, because that calculation
            // already reads the current values.
            if (!_priceCalculationInProgress)
            {
                RecalculateTotalPrice();
            }
        }

    }
}
