using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public interface IPermissionDecision
    {
        /// <summary>
        /// Returns true if the Permission states that the user is participant, e.g. PersonEmail does not match UserEmail and Right does not equal UserRight
        /// </summary>
        bool IsParticipant(Permission permission);

        /// <summary>
        /// Returns true if the Permission states the user is the permission owner, meaning the permission specification does not contain a user email, a user account name, a group email and a group right
        /// </summary>
        bool IsPermissionOwner(Permission permission);

        /// <summary>
        /// A participant has a special role as long as his right is neither 'Can Act' nor 'Is Informed'
        /// </summary>
        bool HasSpecialRole(Permission permission);
    }
}
