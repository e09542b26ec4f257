/*
 * Creates team selector items for the calendar. Each Build call wraps the given permission object
 * in a new TeamSelectorItemViewModel, passing on the display-name prefix flag and the image
 * providers injected once through the constructor.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar
{
    public class TeamSelectorItemFactory : Permissions.Selector.IPermissionSelectorItemFactory<TeamSelectorItemViewModel>
    {
        private readonly IImageProviders _imageProviders;

        public TeamSelectorItemFactory(IImageProviders imageProviders)
        {
            _imageProviders = imageProviders;
        }

        public TeamSelectorItemViewModel Build(IPermissionObject permissionObject,
            bool prefixDisplayNameWithDomain = false)
        {
            return new TeamSelectorItemViewModel(permissionObject, prefixDisplayNameWithDomain, _imageProviders);
        }
    }
}
