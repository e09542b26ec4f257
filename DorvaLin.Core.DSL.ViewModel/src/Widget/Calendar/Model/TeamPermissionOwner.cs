/*
 * Pairs a permission object with an optional team colour entry. The colour stays null when the
 * constructor is called without one.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Coloring;

using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model
{
    public class TeamPermissionOwner
    {
        public IPermissionObject PermissionObject { get;  }

        public TeamColorEntry? TeamColorEntry { get;  }

        public TeamPermissionOwner(IPermissionObject permissionObject, TeamColorEntry? teamColorEntry = null)
        {
            PermissionObject = permissionObject;
            TeamColorEntry = teamColorEntry;
        }
    }
}
