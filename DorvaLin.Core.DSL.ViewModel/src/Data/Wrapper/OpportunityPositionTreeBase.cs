/*
 * Keeps an opportunity's total amount equal to the sum of its position tree. Rebuilding the tree
 * detaches price handlers from the old items, recomputes the total and then attaches a handler to
 * every dependent object, so any position price change recomputes the total. While computing, each
 * group's own price field is overwritten with its children's sum. _priceCalculationInProgress
 * stops those writes from starting the calculation again. New positions come from the helper and
 * are numbered by the current root item count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
	public abstract class OpportunityPositionTreeBase : HierarchicalDependentObjectTree<PositionTreeItem>, IOpportunityPositionTree
	{
		private readonly IOpportunityPositionHelper _opportunityPositionHelper;
		private bool _priceCalculationInProgress;

		protected OpportunityPositionTreeBase(IOpportunityPositionHelper opportunityPositionHelper, ICoreDependentObjects dependentObjects) : base(dependentObjects)
		{
			_opportunityPositionHelper = opportunityPositionHelper;
		}

		protected override async Task BuildTreeAsync()
		{
			// Handlers are removed before the rebuild so they come off the items they were added
			// to.
			UnregisterFromItemTotalPriceChanges();
			await base.BuildTreeAsync();
			RecalculateTotalPrice();
			RegisterToItemTotalPriceChanges();
		}

		private void UnregisterFromItemTotalPriceChanges()
		{
			UnregisterFromItemTotalPriceChangesForPositionItems(RootItems);
		}

		private void UnregisterFromItemTotalPriceChangesForPositionItems(List<HierarchicalDependentObjectTreeItem> positionItems)
		{
			foreach (var positionItem in positionItems)
			{
				// Every dependent object was subscribed, groups and children of non-group items
				// too, so every item and its children are unsubscribed.
				GetTotalPriceField(positionItem).ValueChanged -= ItemTotalPriceChanged;
				UnregisterFromItemTotalPriceChangesForPositionItems(positionItem.Children);
			}
		}

		private void RegisterToItemTotalPriceChanges()
		{
			foreach (var dependentCoreDataObject in DependentObjects.Objects)
				GetTotalPriceField(dependentCoreDataObject).ValueChanged += ItemTotalPriceChanged;
		}

		private void ItemTotalPriceChanged(object sender, ValueChangedEventArgs eventArgs)
		{
			// Writes to group price fields inside RecalculateTotalPrice raise this event; the flag
			// makes those writes be ignored instead of recursing.
			if (!_priceCalculationInProgress)
			{
				RecalculateTotalPrice();
			}
		}

		public void RecalculateTotalPrice()
		{
			_priceCalculationInProgress = true;
			try
			{
				var totalPrice = CalculateTotalPriceForPositionItems(RootItems);
				DependentObjects.Parent[FieldNames.Opportunity.OppTotalAmount].SetValue(totalPrice);
			}
			finally
			{
				_priceCalculationInProgress = false;
			}
		}

		/// <summary>
		/// Optional items are skipped together with their children. For example, roots A (10, child
		/// 5), optional C (7) and group G (children 3 and 4) give 15 + 7 = 22, and G's price field
		/// is set to 7.
		/// </summary>
		private decimal CalculateTotalPriceForPositionItems(IEnumerable<HierarchicalDependentObjectTreeItem> positionItems)
		{
			decimal totalPrice = default(decimal);

			foreach (var positionItem in positionItems)
			{
				if (positionItem.IsOptional)
				{
					continue;
				}

				if (positionItem.IsGroup)
				{
					totalPrice += CalculateTotalPriceForPositionGroup(positionItem);
				}
				else
				{
					totalPrice += GetPriceForPositionItem(positionItem);
				}
			}

			return totalPrice;
		}

		private decimal CalculateTotalPriceForPositionGroup(HierarchicalDependentObjectTreeItem positionItem)
		{
			var priceOfChildItems = CalculateTotalPriceForPositionItems(positionItem.Children);
			// The group's stored price is replaced by the sum of its non-optional children.
			GetTotalPriceField(positionItem).SetValue<decimal?>(priceOfChildItems);
			return priceOfChildItems;
		}

		private decimal GetPriceForPositionItem(HierarchicalDependentObjectTreeItem positionItem)
		{
			// A missing price counts as 0. A non-group item with children adds their sum to its
			// own price.
			var positionItemPrice = GetTotalPriceField(positionItem).GetValue<decimal?>() ?? 0m;
			if (positionItem.Children.Any())
			{
				positionItemPrice += CalculateTotalPriceForPositionItems(positionItem.Children);
			}
			return positionItemPrice;
		}

		private ICoreField GetTotalPriceField(HierarchicalDependentObjectTreeItem positionItem)
		{
			return GetTotalPriceField(positionItem.DependentCoreDataObject);
		}

		private ICoreField GetTotalPriceField(ICoreDataObject coreDataObject)
		{
			return coreDataObject[FieldNames.Opportunity.Position.TotalPrice];
		}

		public void AddPositionItemFromProduct(ICoreDataObject productCoreDataObject, Action<IDependentCoreDataObject> positionAddedCallback, decimal quantity = 1.0m)
		{
			_opportunityPositionHelper.CreateNewPositionFromProduct(DependentObjects.Parent, productCoreDataObject, position =>
			{
				OnPositionItemFromProductAdded(positionAddedCallback, position);
			}, quantity);
		}

		private void OnPositionItemFromProductAdded(Action<IDependentCoreDataObject> positionAddedCallback, IDependentCoreDataObject position)
		{
			// The new position is numbered with the current root count, for example 3 when three
			// root items exist.
			position[FieldNames.Opportunity.Position.PositionInGroup].SetValue(RootItems.Count);
			AddDependentObject(position);
			positionAddedCallback?.Invoke(position);
		}

		public IDependentCoreDataObject CreateNewPositionCoreDataObject()
		{
			var position = _opportunityPositionHelper.CreateNewPosition(DependentObjects.Parent);
			position[FieldNames.Opportunity.Position.PositionInGroup].SetValue(RootItems.Count);
			return position;
		}

		public override void Dispose()
		{
			// Detaches the price handlers so the disposed tree no longer reacts to position
			// changes.
			UnregisterFromItemTotalPriceChanges();
			base.Dispose();
		}
	}
}
