/*
 * Base for permission validators. It stores the view model target given through TakeViewModel for
 * derived checks. Its optional hooks do nothing by default and allow the current user to be
 * picked.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation
{
    public abstract class PermissionValidatorBase : IPermissionValidator
    {
        #region Protected Members

        protected IPermissionSelectingViewModelValidatorTarget PermissionSelectingViewModelValidatorTarget { get; set; }

        #endregion

        #region IPermissionValidator

        public void TakeViewModel<T>(T permissionSelectingViewModel) where T : IPermissionSelectingViewModelValidatorTarget
        {
            PermissionSelectingViewModelValidatorTarget = permissionSelectingViewModel;
        }

        public virtual void ApplyAdditionalValidation(ObjectType objectType, IPermissionCollection permissions)
        {
        }

        #endregion

        /// <summary>
        /// Derived validators add GUIDs of owners that must not be selectable. The base adds none.
        /// </summary>
        public virtual void AppendDisabledGuids(System.Collections.Generic.List<GUID> disabledGuids)
        {
        }

        public abstract bool IsPartOfAtLeastOneOf(ICoreDataObject coreDataObject, Permission permission);

        public virtual bool ShouldDisableCurrentUser => false;

        public abstract bool NeedAtLeastOneSelected { get; }
    }
}
