/*
 * Pairs a permission object with a settable availability state and the mass data of its
 * conflicting appointments.
 */
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking
{
    public interface IPermissionConflictAwarer
    {
        IPermissionObject Permission { get; }
        PermissionAvailabilityState PermissionAvailabilityState { get; set; }
        ICoreMassData ConflictingAppointments { get; set; }
    }
}
