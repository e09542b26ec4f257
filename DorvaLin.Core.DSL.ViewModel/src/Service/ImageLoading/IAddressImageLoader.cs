/*
 * Creates address images by GUID for single, list and expandable-list display, each with a
 * fallback resource name.
 */
using LorleRix.DomainEntity;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Service.ImageLoading
{
    public interface IAddressImageLoader
    {
        ICrossImage CreateImage(GUID guid, string fallbackResourceName);
        ICrossImage CreateListImage(GUID guid, string fallbackResourceName);
        ICrossImage CreateExpandableListImage(GUID guid, string fallbackResourceName);

        /// <summary>
        /// Clearing and refreshing each act on the cached image of one GUID.
        /// </summary>
        Task ClearCachedAsync(GUID gguid);

        Task RefreshCachedImageAsync(GUID dataObjectGuid);
    }
}
