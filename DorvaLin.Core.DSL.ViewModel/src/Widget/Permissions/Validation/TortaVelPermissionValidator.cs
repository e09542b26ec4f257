/*
 * Applies permission rules on top of the generic checks. The current session user gets full access
 * on non-address objects if they have no entry yet, and is blocked in read dialogs. Participant
 * status comes from the injected decision. ApplyAdditionalValidation must run before the private
 * helpers, which use the stored collection. TakeViewModel must run before the target-based
 * members.
 */
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Decision;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation
{
    public sealed class TortaVelPermissionValidator : PermissionValidatorBase
    {
        private readonly IPermissionDecision _permissionDecision;
        private readonly ISession _session;

		private IPermissionCollection _permissions;

        #region Construction

        public TortaVelPermissionValidator(IPermissionDecision permissionDecision, ISession session)
        {
            _permissionDecision = permissionDecision;
            _session = session;
        }

        #endregion

        #region IPermissionValidator

        public override void ApplyAdditionalValidation(ObjectType objectType, IPermissionCollection permissions)
        {
            _permissions = permissions;

            // A null object type is also not Address, so it falls through to the current-user
            // check.
            if (objectType?.Name != LorleRix.DomainEntity.ObjectTypeNames.Address && CurrentUserIsMissing())
            {
                PutCurrentUserToFullAccess();
            }
        }

        public override void AppendDisabledGuids(List<GUID> disabledGuids)
        {
            AppendCurrentUserIfValidatingReadDialog(disabledGuids);
        }

        /// <summary>
        /// The data object is ignored; only the permission's role decides, via the decision object.
        /// </summary>
        public override bool IsPartOfAtLeastOneOf(ICoreDataObject coreDataObject, Permission permission)
        {
            return _permissionDecision.IsParticipant(permission);
        }

        /// <summary>
        /// At least one selection is required only when the target handles a permission carrying
        /// the participant role.
        /// </summary>
        public override bool NeedAtLeastOneSelected => PermissionSelectingViewModelValidatorTarget.IsHandledByMe(new Permission { Role = TortaVelPermissionDecision.ParticipantRole.ToTag() });

        public override bool ShouldDisableCurrentUser => true;

        #endregion

        private void PutCurrentUserToFullAccess()
        {
            // Adds full access with an empty role for the session owner.
            _permissions.Add(new Permission { RightOwnerGguid = _session.Owner.Guid, AccessRight = Permission.Right.Full, Role = PermissionRole.Empty.ToTag() });
        }

        private bool CurrentUserIsMissing()
        {
            // The user counts as missing when no entry in the collection has the session owner's
            // GUID.
            return _permissions.Any(permission => permission.RightOwnerGguid == _session.Owner.Guid) == false;
        }

        private void AppendCurrentUserIfValidatingReadDialog(List<GUID> disabledGuids)
        {
            // Only read-level targets add the current user to the disabled list; other levels
            // leave it unchanged.
            if (PermissionSelectingViewModelValidatorTarget.AccessRight.PermissionRight == PermissionRight.Read)
            {
                disabledGuids.Add(_session.Owner.Guid);
            }
        }
    }
}
