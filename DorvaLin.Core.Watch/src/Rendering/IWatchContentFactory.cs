/*
 * Declares creation of watch content, either in full or partially given the current page ids,
 * image ids and an optional timestamp.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Watch.Content;

namespace DorvaLin.Core.Watch.Rendering
{
    public interface IWatchContentFactory
    {
        Task<WatchContent> CreateAsync(CancellationToken? cancellationToken = null);

        Task<WatchContent> CreatePartialAsync(IEnumerable<string> currentPageIds, IEnumerable<string> currentImageIds, DateTime? timestamp, CancellationToken? cancellationToken = null);
    }
}
