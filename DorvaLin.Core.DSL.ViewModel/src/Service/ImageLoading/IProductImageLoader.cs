/*
 * Loads a product image by GUID, optionally refreshing an existing one and reporting progress to a
 * tracker.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Progress;

namespace DorvaLin.Core.DSL.ViewModel.Service.ImageLoading
{
    public interface IProductImageLoader
    {
        ICrossImage LoadImage(GUID productGuid, bool refreshIfExists = false, IProgressTracker progressTracker = null);
    }
}
