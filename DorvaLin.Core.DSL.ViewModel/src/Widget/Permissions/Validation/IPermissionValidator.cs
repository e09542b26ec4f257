/*
 * Validator bound to a permission-selecting target through TakeViewModel. It runs extra checks for
 * an object type against a permission collection, adds GUIDs to a disabled list, and tells whether
 * a permission on a data object belongs to an at-least-one-of group.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation
{
    public interface IPermissionValidator
    {
        void TakeViewModel<T>(T permissionSelectingViewModel) where T : IPermissionSelectingViewModelValidatorTarget;
        void ApplyAdditionalValidation(ObjectType objectType, IPermissionCollection permissions);
        /// <summary>
        /// Returns nothing, so results reach the caller only through the list passed in.
        /// </summary>
        void AppendDisabledGuids(List<GUID> disabledGuids);
        bool IsPartOfAtLeastOneOf(ICoreDataObject coreDataObject, Permission permission);
        bool NeedAtLeastOneSelected { get; }
        bool ShouldDisableCurrentUser { get; }
    }
}
