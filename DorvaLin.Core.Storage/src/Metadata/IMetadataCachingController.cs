/*
 * Suspends automatic metadata cache updates through a returned disposable, and refreshes the
 * caches on demand.
 */
using System;
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Metadata
{
    public interface IMetadataCachingController
    {
        IDisposable DisableAutomaticCacheUpdates();

        Task UpdateCachesAsync();
    }
}
