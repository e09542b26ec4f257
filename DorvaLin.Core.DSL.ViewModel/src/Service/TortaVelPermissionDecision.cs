/*
 * Classifies permissions: a PARTICIPANT role marks a participant, and every other permission
 * counts as an owner's.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public class TortaVelPermissionDecision : IPermissionDecision
    {
        public const string ParticipantRole = "PARTICIPANT";

        public bool IsParticipant(Permission permission)
        {
            return permission.HasRole(ParticipantRole);
        }

        public bool IsPermissionOwner(Permission permission)
        {
            return !IsParticipant(permission);
        }

        public bool HasSpecialRole(Permission permission)
        {
            // True only when HasRole() holds and the permission is not a participant's.
            return permission.HasRole() && (!IsParticipant(permission));
        }
    }
}
