/*
 * Declares a validator that is bound to a view model through TakeViewModel. It applies extra rules
 * for an object type and its permission collection, adds entries to a list of disabled GUIDs that
 * the caller passes in, and reports the at-least-one flag and the current-user flag.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public interface IPermissionValidator
    {
        void TakeViewModel<T>(T permissionSelectingViewModel) where T : IPermissionSelectingViewModelValidatorTarget;
        void ApplyAdditionalValidation(ObjectType objectType, PermissionCollection permissions);
        void AppendDisabledGuids(List<GUID> disabledGuids);
        bool IsPartOfAtLeastOneOf(Permission permission);
        bool NeedAtLeastOneSelected { get; }
        bool ShouldDisableCurrentUser { get; }
    }
}
