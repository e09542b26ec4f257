/*
 * Declares an internal permission item identified by OwnerOid and an owner GUID, whose invitation
 * status and free/busy state are set from outside; the conflicting mass data argument is optional
 * and defaults to null.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items
{
    public interface IInternalPermissionItemViewModel : IPermissionItemViewModel
    {
        int OwnerOid { get; }

        GUID OwnerGuid { get; }

        void SetInvitationStatus(CorePermissionInvitationStatus? invitationStatus);

        FreeBusyState FreeBusyState { get; }

        void SetFreeBusyState(FreeBusyState freeBusyState, ICoreMassData conflictingItemsMassData = null);
    }
}
