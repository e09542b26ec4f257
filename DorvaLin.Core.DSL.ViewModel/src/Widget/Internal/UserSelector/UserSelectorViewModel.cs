/*
 * Lets the user pick one user for a field, using the permission-owner selector base but limited to
 * User owners whose ids are in the parameters' allowed set. The source object type name is set
 * before the base applies the context. Picking an owner passes its id to SelectAction and
 * dismisses the owning form without awaiting it. FilterItems keeps the current selection across
 * re-filtering: a selected item that the filter hides is stashed and reselected once a later pass
 * shows it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Form;
using LorleRix.Backend.Services.Users;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.UserSelector
{
	public class UserSelectorViewModel : PermissionOwnerListSelectorViewModelBase
	{
		private readonly IBackendUserFieldHandler _backendUserFieldHandler;
		private readonly UserSelectorParameters _parameters;

		/// <summary>
		/// The selected item hidden by the last filter pass, kept so a later pass can restore it.
		/// </summary>
		private PermissionSelectorItemViewModel _lastSelectedItem;

		//the dismissal is to be done after the filtered-out users are taken down, so the order of events
		//is OnPermissionOwnerSelected,FilterItems,Dismiss, which works if we override
		//DismissSelectorWhenPermissionOwnerSelected
		protected override bool DismissSelectorWhenPermissionOwnerSelected { get { return true; } }

		protected override IEnumerable<UserType> PermissionOwnerTypes
		{
			get { return new[] { UserType.User }; }
		}

		protected override bool PrefixDisplayNamesWithDomain
		{
			// Asked of the handler on every read, using the source type name and field name.
			get { return _backendUserFieldHandler.DomainPrefixingEnabledForField(_parameters.SourceObjectType.Name, _parameters.SourceFieldName); }
		}

		public UserSelectorViewModel
		(
			IMainThreadDispatcher mainThreadDispatcher,
			IPermissionOwnerRepository permissionOwnerRepository,
			IBackendUserFieldHandler backendUserFieldHandler,
			IDelayedExecutorFactory delayedExecutorFactory,
			PermissionSelectorItemFactory permissionSelectorItemFactory,
			UserSelectorParameters parameters
		)
			: base(mainThreadDispatcher, permissionOwnerRepository, delayedExecutorFactory, permissionSelectorItemFactory)
		{
			_backendUserFieldHandler = backendUserFieldHandler;
			_parameters = parameters;
		}

		public override async Task ApplyContext(IContext context)
		{
			// Assigned before the base call so it is already in place while the base applies the
			// context.
			ObjectTypeNameToShowPermissionOwnersFor = _parameters.SourceObjectType.Name;
			await base.ApplyContext(context);
		}

		protected override async Task<IEnumerable<IPermissionObject>> GetPermissionOwners()
		{
			var result = await base.GetPermissionOwners();

			// Drops owners whose Oid is not allowed. For example, with ids {3, 7}, only owners 3
			// and 7 remain, and an empty set leaves none.
			return result.Where(permissionObject => _parameters.PossibleUserIds.Contains(permissionObject.Oid));
		}

		protected override void OnPermissionOwnerSelected(PermissionSelectorItemViewModel permissionOwnerItem)
		{
			base.OnPermissionOwnerSelected(permissionOwnerItem);

			_parameters.SelectAction(permissionOwnerItem.OwnerOid);

			// The task is not awaited. If OwnerForm is null, nothing is dismissed.
			OwnerForm?.DismissAsync().Forget();
		}

		protected override bool MovePreselectedPermissionOwnersToTop { get { return false; } }

		protected override bool HasPreselectedPermissionOwner
		{
			get { return _parameters.PreselectedUserId != null; }
		}

		protected override bool PermissionOwnerItemIsPreselected(PermissionSelectorItemViewModel permissionOwnerItem)
		{
			// With no preselected id, no item matches. A null item or object gives a null Oid,
			// which never equals the id.
			return _parameters.PreselectedUserId != null 
				&& permissionOwnerItem?.Object?.Oid == _parameters.PreselectedUserId.Value;
		}
        
		protected override void FilterItems()
		{
			var selectedItem = SelectedItem;

			// With nothing selected, fall back to the stashed item and clear the stash so it is
			// used once.
			if (selectedItem == null)
			{
				selectedItem = _lastSelectedItem;
				_lastSelectedItem = null;
			}

			base.FilterItems();

            // For example, a selected user hidden by narrower filter text is stashed. When the
            // filter widens and the user shows again, the user is reselected. When there is no
            // selection at all, the stash ends up holding null.
            if (Items.Contains(selectedItem))
			{
				SelectedItem = selectedItem;
            }
            else
			{
				_lastSelectedItem = selectedItem;
			}
		}

		public class UserSelectorParameters
		{
			public ObjectType SourceObjectType { get; }

			public FieldName SourceFieldName { get; }

			public ISet<int> PossibleUserIds { get; }

			public int? PreselectedUserId { get; }

			public Action<int> SelectAction { get; }

			public UserSelectorParameters(ObjectType sourceObjectType, FieldName sourceFieldName, IEnumerable<int> possibleUserIds, int? preselectedUserId, Action<int> selectAction)
			{
				SourceObjectType = sourceObjectType;
				SourceFieldName = sourceFieldName;
				// The HashSet merges duplicate ids and makes the Contains checks in
				// GetPermissionOwners fast.
				PossibleUserIds = new HashSet<int>(possibleUserIds);

				PreselectedUserId = preselectedUserId;

				SelectAction = selectAction;
			}
		}
	}
}
