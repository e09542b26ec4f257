/*
 * Adds address images for an entity, found by its GUID, to an image builder in plain, list and
 * expandable-list forms, and can drop cached images for that GUID.
 */
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Progress;

namespace DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items
{
    public interface IAddressImageProvider
    {
        void AddImageToBuilder(CrossImageBuilder imageBuilder, GUID guid, bool refreshCached = false,
            IProgressTracker progressTracker = null);

        void AddListImageToBuilder(CrossImageBuilder imageBuilder, GUID guid);

        void AddExpandableListImageToBuilder(CrossImageBuilder imageBuilder, GUID guid);

        Task ClearCachedAsync(GUID gguid);
    }
}
