/*
 * Declares asynchronous storage of watch pages and images, lookup by id, queries for required or
 * flagged items given the ids present, recording of page-to-image and page-to-page references, and
 * bulk flag, unflag, remove and clear operations.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Watch.Content;

namespace DorvaLin.Core.Watch.Storage
{
    public interface IWatchContentCache
    {
        Task StorePageAsync(WatchPage page);

        Task<WatchPage> GetPageAsync(string pageId);

        Task UnflagPageAsync(string pageId);

        /// <summary>
        /// The timestamp is nullable, so callers may pass null.
        /// </summary>
        Task<IEnumerable<WatchPage>> GetRequiredPagesAsync(IEnumerable<string> present, DateTime? timestamp);

        Task<IEnumerable<string>> GetFlaggedPageIdsAsync(IEnumerable<string> present);

        Task StoreImageAsync(WatchImage image);

        Task<WatchImage> GetImageAsync(string imageId);
        
        Task<IEnumerable<WatchImage>> GetRequiredImagesAsync(IEnumerable<string> present, DateTime? timestamp);

        Task<IEnumerable<string>> GetFlaggedImageIdsAsync(IEnumerable<string> present);

        Task AddImageReferenceAsync(string pageId, string imageId);

        Task RemoveImageReferencesAsync(string pageId);

        Task AddPageReferenceAsync(string sourcePageId, string targetPageId);

        Task RemovePageReferencesAsync(string pageId);

        /// <summary>
        /// These take no parameters, so each call acts on the cache as a whole.
        /// </summary>
        Task UnflagReferencedContentAsync();

        Task FlagContentAsync();

        Task RemoveFlaggedContentAsync();

        Task ClearAsync();
    }
}
