/*
 * Returns an image for a data object chosen by object type and GUID, with an optional size cap,
 * fallback resource name, cache refresh and progress tracking.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Progress;

namespace DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items
{
    public interface IDataObjectImageProviders
    {
        ICrossImage Get(ObjectType objectType, GUID guid, double? imageMaxDimension = null, string fallbackResourceName = null, bool refreshCached = false, IProgressTracker progressTracker = null);
    }
}
