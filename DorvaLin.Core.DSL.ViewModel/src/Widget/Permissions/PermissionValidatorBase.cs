/*
 * Base for permission validators. It stores the target passed to TakeViewModel. Subclasses decide
 * which permissions belong to the at-least-one set and when a selection is required. The
 * additional validation and disabled-GUID hooks do nothing by default, and
 * ShouldDisableCurrentUser defaults to false.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public abstract class PermissionValidatorBase : IPermissionValidator
    {
        public abstract bool IsPartOfAtLeastOneOf(Permission permission);
        public abstract bool NeedAtLeastOneSelected { get; }

        protected IPermissionSelectingViewModelValidatorTarget PermissionSelectingViewModelValidatorTarget { get; set; }

        public void TakeViewModel<T>(T permissionSelectingViewModel) where T : IPermissionSelectingViewModelValidatorTarget {
            PermissionSelectingViewModelValidatorTarget = permissionSelectingViewModel;
        }

        public virtual void ApplyAdditionalValidation(ObjectType objectType, PermissionCollection permissions) {
            //Stub
        }

        public virtual void AppendDisabledGuids(List<GUID> disabledGuids) {
            //Stub
        }

        public virtual bool ShouldDisableCurrentUser => false;
    }
}
