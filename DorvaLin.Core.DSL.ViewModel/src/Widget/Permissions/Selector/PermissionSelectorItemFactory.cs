/*
 * Creates selector item view models, giving each one the same image providers.
 */
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector
{
    public class PermissionSelectorItemFactory : IPermissionSelectorItemFactory<PermissionSelectorItemViewModel>
    {
        private readonly IImageProviders _imageProviders;

        #region Construction & Destruction

        public PermissionSelectorItemFactory(IImageProviders imageProviders)
        {
            _imageProviders = imageProviders;
        }

        #endregion

        #region IEnabledListItemViewModelFactory

        /// <summary>
        /// The domain prefix is off unless the caller asks for it.
        /// </summary>
        public PermissionSelectorItemViewModel Build(IPermissionObject permissionObject, bool prefixDisplayNameWithDomain = false)
        {
            return new PermissionSelectorItemViewModel(permissionObject, prefixDisplayNameWithDomain, _imageProviders);
        }

        #endregion
    }
}
