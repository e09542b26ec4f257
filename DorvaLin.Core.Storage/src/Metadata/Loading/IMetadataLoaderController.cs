/*
 * Reports whether a network connection is available, and accepts cancellable operations to queue
 * as background updates or background stores.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Metadata.Loading
{
    interface IMetadataLoaderController
    {
        bool NetworkConnectionAvailable { get; }

        void EnqueueBackgroundUpdate(Func<CancellationToken, Task> operation);

        void EnqueueBackgroundStore(Func<CancellationToken, Task> operation);
    }
}
