/*
 * Permission decision with fixed answers: every permission counts as both participant and owner,
 * no object type has a participant role, and only the invited-role check does a real lookup.
 */
using LorleRix.Backend.Services.Permission;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Decision
{
	public class GwPermissionDecision : PermissionDecisionBase
	{
		public GwPermissionDecision(IBackendPermissionHandler backendPermissionHandler) : base(backendPermissionHandler)
		{

		}

		public override bool IsParticipant(Permission permission)
		{
			return true;
		}

		public override bool IsPermissionOwner(Permission permission)
		{
			return true;
		}
	
		public override bool HasParticipantRole(ObjectTypeName objectTypeName, Permission permission)
		{
			return false;
		}
	}
}
