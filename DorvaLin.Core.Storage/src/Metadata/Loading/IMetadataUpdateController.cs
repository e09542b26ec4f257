/*
 * Suspends background updates through a disposable and awaits all pending background operations.
 */
using System;
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Metadata.Loading
{
    interface IMetadataUpdateController
    {
        IDisposable DisableBackgroundUpdates();

        Task FinishAllBackgroundOperationsAsync();
    }
}
