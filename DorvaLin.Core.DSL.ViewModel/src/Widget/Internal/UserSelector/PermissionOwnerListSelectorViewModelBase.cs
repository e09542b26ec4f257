/*
 * Presents a searchable list of permission owners from which the user picks one. After the base
 * context is applied, the list is sorted, filtered and then given an initial selection. Items are
 * compared first by whether they are preselected (when the subclass asks for that), then by owner
 * type, then by caption. Picking an item through the `ItemSelected` command raises
 * `PermissionOwnerSelected` with the owner object and may close the owning form. Subclasses supply
 * the preselection and dismissal rules through the abstract members.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.UserSelector {
	using System;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Windows.Input;
	using VelreRa.Util;
	using DorvaLin.Core.Base.Resource.Strings;
	using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
	using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
	using DorvaLin.Core.Framework.Common.Executable;
	using DorvaLin.Core.Framework.Common.Threading;
	using DorvaLin.Core.Framework.Context;
	using DorvaLin.Core.Framework.Data.Permission.Owner;
	using DorvaLin.Core.Framework.Widget.View;
	using LorleRix.DomainEntity;

	[UseAssociatedViewForAllSubclassesOf(typeof(PermissionOwnerListSelectorViewModelBase))]
	public abstract class PermissionOwnerListSelectorViewModelBase : SearchablePermissionOwnerListViewModelBase<PermissionSelectorItemViewModel> {
		public delegate void PermissionOwnerSelectedHandler(object sender, IPermissionObject user);
		public event PermissionOwnerSelectedHandler PermissionOwnerSelected;

		public override async Task ApplyContext(IContext context) {
			await base.ApplyContext(context);
			SortItems();
			FilterItems();
			// Preselection runs last, after sorting and filtering.
			ApplyPreselection();
		}

		protected abstract bool HasPreselectedPermissionOwner { get; }
		protected abstract bool PermissionOwnerItemIsPreselected(PermissionSelectorItemViewModel permissionOwnerItem);
		protected abstract bool MovePreselectedPermissionOwnersToTop { get; }

		protected abstract bool DismissSelectorWhenPermissionOwnerSelected { get; }

		protected override int ComparePermissionOwnerItems(PermissionSelectorItemViewModel left, PermissionSelectorItemViewModel right) {
			int comparison;
			if(MovePreselectedPermissionOwnersToTop) {
				// Preselected items get key 0 and others key 1, so a preselected left item against
				// a plain right item gives 0 - 1 = -1 and sorts first.
				comparison = GetPreselectionSortKey(left) - GetPreselectionSortKey(right);
				if(comparison != 0)
					return comparison;
			}
			// The owner type enum is compared by its numeric value, so lower values come first.
			// Captions only break ties within one type.
			comparison = GetPermissionOwnerTypeSortKey(left) - GetPermissionOwnerTypeSortKey(right);
			if(comparison != 0)
				return comparison;
			// Case is ignored using the current culture, so "alice" and "Alice" compare as equal
			// here.
			return String.Compare(left.Caption, right.Caption, StringComparison.CurrentCultureIgnoreCase);
		}

		private int GetPreselectionSortKey(PermissionSelectorItemViewModel permissionOwnerItem) {
			return PermissionOwnerItemIsPreselected(permissionOwnerItem) ? 0 : 1;
		}

		private int GetPermissionOwnerTypeSortKey(PermissionSelectorItemViewModel permissionOwnerItem) {
			return (int) permissionOwnerItem.Object.UserType;
		}

		protected PermissionOwnerListSelectorViewModelBase(
			IMainThreadDispatcher mainThreadDispatcher,
			IPermissionOwnerRepository permissionOwnerRepository,
			IDelayedExecutorFactory delayedExecutorFactory,
			IPermissionSelectorItemFactory<PermissionSelectorItemViewModel> permissionSelectorItemFactory)
			: base(mainThreadDispatcher, permissionOwnerRepository, delayedExecutorFactory, permissionSelectorItemFactory) {
		}

		/// <summary>
		/// Does nothing if the subclass reports no preselection.
		/// </summary>
		protected void ApplyPreselection() {
			if(!HasPreselectedPermissionOwner)
				return;
			// Only the first matching item is used. If none matches, `SelectedItem` keeps its
			// previous value.
			var preselectedItem = AllPermissionOwnerItems.FirstOrDefault(PermissionOwnerItemIsPreselected);
			if(preselectedItem != null)
				SelectedItem = preselectedItem;
		}

		private PermissionSelectorItemViewModel _selectedItem;
		public PermissionSelectorItemViewModel SelectedItem {
			get => _selectedItem;
			set {
				_selectedItem = value;
				// The notification is raised on every set, even when the value does not change.
				OnPropertyChanged(nameof(SelectedItem));
			}
		}

		public ICommand ItemSelected => new SimpleCommand<PermissionSelectorItemViewModel>(OnPermissionOwnerSelected);

		protected virtual void OnPermissionOwnerSelected(PermissionSelectorItemViewModel permissionOwnerItem) {
			// The event fires before any dismissal, so handlers still see the form open.
			PermissionOwnerSelected?.Invoke(this, permissionOwnerItem.Object);
			// With no owning form, nothing is dismissed.
			if(DismissSelectorWhenPermissionOwnerSelected)
				OwnerForm?.DismissAsync();
		}

		public string SearchPlaceHolderText => Strings.TableSearchButtonCaption;
	}
}
