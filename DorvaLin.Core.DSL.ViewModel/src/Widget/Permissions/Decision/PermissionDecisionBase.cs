/*
 * Shared base for permission decisions. Subclasses answer the participant, owner and
 * participant-role questions, while the invited-role check is common to all of them and asks the
 * backend handler for the object type's invited role.
 */
using LorleRix.Backend.Services.Permission;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Decision
{
	public abstract class PermissionDecisionBase : IPermissionDecision
	{
		private readonly IBackendPermissionHandler _backendPermissionHandler;

		public abstract bool IsParticipant(Permission permission);

		public abstract bool IsPermissionOwner(Permission permission);

		public abstract bool HasParticipantRole(ObjectTypeName objectTypeName, Permission permission);

		protected PermissionDecisionBase(IBackendPermissionHandler backendPermissionHandler)
		{
			_backendPermissionHandler = backendPermissionHandler;
		}
		
		public bool HasInvitedRole(ObjectTypeName objectTypeName, Permission permission)
		{
			var invitedRole = _backendPermissionHandler.GetInvitedRole(objectTypeName);

			// If the handler returns an empty role, the result is false whatever the permission's
			// role tag is.
			return !invitedRole.IsEmpty && invitedRole.Equals(PermissionRole.CreateFromTag(permission.Role));
		}
	}
}
