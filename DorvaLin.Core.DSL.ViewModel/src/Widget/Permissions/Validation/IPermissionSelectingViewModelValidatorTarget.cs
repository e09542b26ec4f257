/*
 * The target a permission validator inspects: the access right it covers, its current item view
 * models, and a test for whether a given Permission falls under this target.
 */
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items;
using LorleRix.DomainEntity;
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation
{
    public interface IPermissionSelectingViewModelValidatorTarget
    {
        AccessRight AccessRight { get; }
        bool IsHandledByMe(Permission permission);
        IReadOnlyList<IInternalPermissionItemViewModel> Items { get; }
    }
}
