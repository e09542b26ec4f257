/*
 * Loads tags that are not bound to an object from the backend. Listing user tags and searching
 * smart tags each wrap their backend call in a try/catch that logs the error and returns an empty
 * sequence, so a backend failure reaches callers as an empty list, not an exception. The server's
 * SmartTags feature flag decides whether search calls the backend at all and whether listed user
 * tags are marked as smart or attached.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;

using LorleRix.DomainEntity.Tagging;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.Core.Framework.Data.Tagging
{
    /// <summary>
    /// Public implementation of <see cref="ICoreTagRepository"/> to retrieve tags unbound to a <see cref="ICoreObject"/> instance.
    /// This is needed for auto complete UI or overviews with distinct tags.
    /// </summary>
    public class CoreTagRepository : ICoreTagRepository
	{
        private static readonly ILogger Logger = LogManager.Get<CoreTagRepository>();


        //## Fields
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IBackend _backend;


        //## Constructor
        public CoreTagRepository(IServerFeatureSet serverFeatureSet, IBackend backend)
        {
            _serverFeatureSet = serverFeatureSet;
            _backend = backend;
        }


        //## Interface Implementation
        /// <inheritdoc />
        public async Task<IReadOnlyList<ICoreUserTag>> GetUserTagsAsync()
        {
            var tagValues = await GetAllUserTagsAsync();
            return tagValues.Select(CreateCoreUserTag).ToArray();
        }

        //## Private Helper
        private async Task<IEnumerable<string>> GetAllUserTagsAsync()
        {
            try
            {
                // The await sits inside the try, so faults raised while the backend task runs are
                // caught here as well.
                return await _backend.GetAllUserTags();
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to load all user tags", ex);
                return Enumerable.Empty<string>();
            }
        }

        private ICoreUserTag CreateCoreUserTag(string value)
        {
            // When the SmartTags feature is unavailable, each value becomes an attached user tag
            // with IsSmartTag false; otherwise it becomes a smart user tag.
            if (!_serverFeatureSet.SmartTags.IsAvailable)
            {
                return CoreUserTag.CreateAttached(value);
            }
            return CoreUserTag.CreateSmart(value);
        }


        //## Interface Implementation
        /// <inheritdoc />
        public async Task<IReadOnlyList<ICoreSmartTag>> SearchTagsAsync(string value, int page, int pageSize, CancellationToken? cancellationToken = default)
        {
            // Without the feature, the backend is not called and the result is an empty array.
            if (!_serverFeatureSet.SmartTags.IsAvailable)
            {
                return Array.Empty<ICoreSmartTag>();
            }

            var responses = await SearchSmartTagsAsync(value, page, pageSize, cancellationToken);
            // CoreTag.CreateSmart returns null for tag types it cannot map, and NotNull removes
            // these. A page can therefore hold fewer than pageSize entries.
            return responses.Select(CoreTag.CreateSmart).NotNull().ToArray();
        }


        //## Private Helper
        private async Task<IReadOnlyCollection<SmartTag>> SearchSmartTagsAsync(string value, int page, int pageSize, CancellationToken? cancellationToken)
        {
            try
            {
                // Because the catch below handles every exception, a cancelled search is also
                // logged as an error and returns an empty array.
                return await _backend.SearchSmartTags(value: value,
                    page: page,
                    entriesPerPage: pageSize,
                    cancellationToken: cancellationToken);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to search SmartTags", ex);
                return Array.Empty<SmartTag>();
            }
        }
    }
}
