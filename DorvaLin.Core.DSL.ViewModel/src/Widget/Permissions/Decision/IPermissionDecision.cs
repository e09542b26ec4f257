/*
 * Declares yes-or-no checks on a permission: participant, owner, and participant or invited role
 * within a named object type.
 */
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Decision
{
    public interface IPermissionDecision
    {
        bool IsParticipant(Permission permission);

        bool IsPermissionOwner(Permission permission);

        bool HasParticipantRole(ObjectTypeName objectTypeName, Permission permission);

        bool HasInvitedRole(ObjectTypeName objectTypeName, Permission permission);
    }
}
