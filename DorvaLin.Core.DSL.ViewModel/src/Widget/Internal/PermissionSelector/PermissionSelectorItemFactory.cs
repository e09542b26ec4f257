/*
 * Builds permission selector item view models and hands each one the same icon name repository and
 * image loader provider.
 */
using DorvaLin.Core.DSL.ViewModel.Resource;
using DorvaLin.Core.DSL.ViewModel.Service.ImageLoading;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector
{
    public class PermissionSelectorItemFactory
        : IPermissionSelectorItemFactory<PermissionSelectorItemViewModel>
    {
        private readonly IIconNameRepository _iconNameRepository;
        private readonly IImageLoaderProvider _imageLoaderProvider;


        public PermissionSelectorItemFactory(IIconNameRepository iconNameRepository, IImageLoaderProvider imageLoaderProvider)
        {
            _iconNameRepository = iconNameRepository;
            _imageLoaderProvider = imageLoaderProvider;
        }

        /// <summary>
        /// With the default areDomainNamesEnabled of false, the item's caption is the object's
        /// plain DisplayName rather than its domain-based name.
        /// </summary>
        public PermissionSelectorItemViewModel Build(IPermissionObject permissionObject, bool areDomainNamesEnabled = false)
        {
            return new PermissionSelectorItemViewModel(permissionObject, areDomainNamesEnabled, _iconNameRepository,
                _imageLoaderProvider);
        }
    }
}
