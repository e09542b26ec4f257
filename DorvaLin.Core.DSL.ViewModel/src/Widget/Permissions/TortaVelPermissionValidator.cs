using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;
using GUID = LorleRix.DomainEntity.GUID;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
	public sealed class TortaVelPermissionValidator : PermissionValidatorBase
	{
		private readonly IPermissionDecision _permissionDecision;
		private readonly ISession _session;
		private PermissionCollection _permissions;

		public TortaVelPermissionValidator(IPermissionDecision permissionDecision, ISession session)
		{
			_permissionDecision = permissionDecision;
			_session = session;
		}

		/// <summary>
		/// Keeps the collection so the private helpers below can inspect and extend it; every other
		/// object type leaves here with a row for the current user.
		/// </summary>
		public override void ApplyAdditionalValidation(ObjectType objectType, PermissionCollection permissions)
		{
			_permissions = permissions;
			// Address records skip the current-user check, so saving an address never adds a
			// full-access row for the current user.
			if (objectType?.Name != ObjectTypeNames.Address)
			{
				if (CurrentUserIsMissing())
				{
					// Because user rights are not contained in a permission collection, but they have to
					// be saved as if they are, the paragraph below adds full access in case someone
					// tries to save a DataObject without any permission row containing current user rights
					PutCurrentUserToFullAccess();
				}
			}
		}

		public override void AppendDisabledGuids(List<GUID> disabledGuids)
		{
			AppendCurrentUserIfValidatingReadDialog(disabledGuids);
		}

		public override bool IsPartOfAtLeastOneOf(Permission permission)
		{
			return _permissionDecision.IsParticipant(permission);
		}

		/// <summary>
		/// Asks the target whether a participant-role permission is handled here, so the rule
		/// applies only to dialogs dealing with participants.
		/// </summary>
		public override bool NeedAtLeastOneSelected => PermissionSelectingViewModelValidatorTarget.IsHandledByMe(new Permission {Role = "PARTICIPANT"});

		public override bool ShouldDisableCurrentUser => true;
		private void PutCurrentUserToFullAccess()
		{
			// The added row has an empty role, so it counts as a plain rights row and not as a
			// participant.
			_permissions.Add(new Permission {RightOwnerGguid = _session.CurrentUser.GGUID, AccessRight = Permission.Right.Full, Role = string.Empty});
		}

		private bool CurrentUserIsMissing()
		{
			// True when no row at all names the current user, whatever its access right or role;
			// one existing row of any kind suppresses the added full-access row.
			return _permissions.Any(permission => permission.RightOwnerGguid == _session.CurrentUser.GGUID) == false;
		}

		// Creator is always part of at least one selection because (i) he can always view record data and (ii) we do not want him to be default visible and disabled
		private void AppendCurrentUserIfValidatingReadDialog(List<GUID> disabledGuids)
		{
			// Only the dialog validating the Read right disables the current user; for every other
			// access right the list is left unchanged.
			if (PermissionSelectingViewModelValidatorTarget.AccessRight.PermissionRight != PermissionRight.Read)
			{
				return;
			}
			disabledGuids.Add(_session.CurrentUser.GGUID);
		}
	}
}
