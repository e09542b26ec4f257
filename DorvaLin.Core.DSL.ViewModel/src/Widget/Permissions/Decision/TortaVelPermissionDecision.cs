/*
 * Role-based permission decision: a permission whose role tag converts to the fixed participant
 * role is a participant, and any other permission is the owner. The participant role is recognised
 * only for appointments.
 */
using LorleRix.Backend.Services.Permission;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Decision
{
	public class TortaVelPermissionDecision : PermissionDecisionBase
	{
		public static readonly PermissionRole ParticipantRole = PermissionRole.CreateFromId("PARTICIPANT");

		public TortaVelPermissionDecision(IBackendPermissionHandler backendPermissionHandler) : base(backendPermissionHandler)
		{

		}

		public override bool IsParticipant(Permission permission)
		{
			return PermissionRole.CreateFromTag(permission.Role).Equals(ParticipantRole);
		}

		public override bool IsPermissionOwner(Permission permission)
		{
			// Owner is the exact complement of participant, so each permission is exactly one of
			// the two.
			return !IsParticipant(permission);
		}

		public override bool HasParticipantRole(ObjectTypeName objectTypeName, Permission permission)
		{
			//right now ony appointment has participant role
			if(objectTypeName == ObjectTypeNames.Appointment)
			{
				return PermissionRole.CreateFromTag(permission.Role).Equals(ParticipantRole);
			}

			return false;
		}
	}
}
