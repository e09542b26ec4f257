using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Caching;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Watch.Content;
using DorvaLin.Core.Watch.Data;
using DorvaLin.Core.Watch.Data.FieldHandler;
using DorvaLin.Core.Watch.Rendering.Context;
using DorvaLin.Core.Watch.Rendering.Navigation;
using DorvaLin.Core.Watch.Storage;
using DorvaLin.Core.Watch.Rendering.Renderer;
using DorvaLin.Core.Watch.Rendering.Renderer.Result;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Form;

namespace DorvaLin.Core.Watch.Rendering
{
    /// <summary>
    /// Creates the watch content. Tracks the current folders and elements to enable partial updates.
    /// </summary>
    public class WatchContentFactory : IWatchContentFactory
    {
        private const string START_PAGE_ID = "start_page";
        private const int IMAGE_BATCH_SIZE = 10;
        private const int MAX_RENDERING_DEPTH = 3;

        private readonly IWatchInAppDefinitionRepository _appDefinitionRepository;
        private readonly IObjectTypeDefinitionRepository _typeDefinitionRepository;
        private readonly IWatchTargetFormResolver _targetFormResolver;
        private readonly IWatchRendererFactory _watchRendererFactory;
        private readonly IWatchDataLoader _dataLoader;
        private readonly IWatchImageLoader _imageLoader;
        private readonly IWatchContentCache _contentCache;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        private readonly HashSet<WatchImageReference> _requiredImages = new HashSet<WatchImageReference>();
        private readonly SessionAwareKeyValueCache<FormDefinition, IWatchFormRenderer> _renderers;
        private readonly AsyncLock _renderLock = new AsyncLock();

        private readonly IFieldHandler _appointmentDescriptionHandler = new WatchAppointmentDescriptionFieldHandler();
        private readonly IFieldHandler _phoneCallDescriptionHandler = new WatchPhoneCallDescriptionFieldHandler();

        private WatchContent _lastResult;

        private int _renderingDepth;
        private readonly Dictionary<string, IEnumerable<WatchNavigation>> _cancelledNavigations;
        private readonly HashSet<string> _rerenderedNavigations;

        public WatchContentFactory(IWatchInAppDefinitionRepository appDefinitionRepository,
            IObjectTypeDefinitionRepository typeDefinitionRepository,
            IWatchTargetFormResolver targetFormResolver,
            IWatchRendererFactory watchRendererFactory,
            IWatchDataLoader dataLoader,
            IWatchImageLoader imageLoader,
            ISessionAwareCacheManager cacheManager,
            IWatchContentCache contentCache,
            IDateTimeInfoProvider dateTimeInfoProvider)
        {
            _appDefinitionRepository = appDefinitionRepository;
            _typeDefinitionRepository = typeDefinitionRepository;
            _targetFormResolver = targetFormResolver;
            _watchRendererFactory = watchRendererFactory;
            _dataLoader = dataLoader;
            _imageLoader = imageLoader;
            _contentCache = contentCache;
            _dateTimeInfoProvider = dateTimeInfoProvider;

            _renderers = new SessionAwareKeyValueCache<FormDefinition, IWatchFormRenderer>(cacheManager);
            _cancelledNavigations = new Dictionary<string, IEnumerable<WatchNavigation>>();
            _rerenderedNavigations = new HashSet<string>();
        }

        /// <summary>
        /// Creates a complete version of the watch content and caches it.
        /// If a full rendering is already in progress, waits for it and returns its result.
        /// </summary>
        /// <param name="cancellationToken">CancellationToken.</param>
        public async Task<WatchContent> CreateAsync(CancellationToken? cancellationToken = null)
        {
            try
            {
                // TryLock failing means another caller holds the lock. This caller waits until
                // that render finishes and returns its result if it was a full one, so two renders
                // never run at once and the cache is never cleared mid-render. After a partial
                // render, built for another caller's pages, this caller renders in full itself.
                if (!await _renderLock.TryLock())
                {
                    // Lock is acquired here and released again in the finally block, so a waiting
                    // caller does not keep the lock.
                    await _renderLock.Lock();
                    if (_lastResult?.IsPartial != true)
                        return _lastResult;
                }

                // A full update starts from an empty cache, so every page is rendered again:
                // RequiresRenderingAsync finds no old page and no hash can match.
                await _contentCache.ClearAsync();

                await InitializeAndRenderAsync(cancellationToken);

                _lastResult = await CreateFullWatchContentAsync();

                return _lastResult;
            }
            finally
            {
                _renderLock.Release();
            }
        }

        public async Task<WatchContent> CreatePartialAsync(IEnumerable<string> currentPageIds,
            IEnumerable<string> currentImageIds, DateTime? timestamp, CancellationToken? cancellationToken = null)
        {
            try
            {
                // A partial update waits for a running render and then renders for its own page
                // ids, image ids and timestamp; the other render's result was built for another
                // caller.
                if (!await _renderLock.TryLock())
                {
                    await _renderLock.Lock();
                }

                // The partial update follows a fixed order. First flag everything, then unflag
                // whatever the render reaches, then build the response while flagged content is
                // still present, and only then remove it. If the removal ran before
                // CreatePartialWatchContentAsync, GetFlaggedPageIdsAsync would find nothing to
                // report for deletion.
                await _contentCache.FlagContentAsync();

                await InitializeAndRenderAsync(cancellationToken);

                // Rendering unflags pages directly. This step unflags content still referenced
                // through stored references, for example images of pages that were kept unchanged.
                await _contentCache.UnflagReferencedContentAsync();

                _lastResult = await CreatePartialWatchContentAsync(currentPageIds, currentImageIds, timestamp);

                await _contentCache.RemoveFlaggedContentAsync();

                return _lastResult;
            }
            finally
            {
                _renderLock.Release();
            }
        }

        /// <summary>
        /// Renders all pages and downloads the images.
        /// </summary>
        /// <param name="cancellationToken">CancellationToken.</param>
        private async Task InitializeAndRenderAsync(CancellationToken? cancellationToken)
        {
            // Depth and the cancelled and rerendered navigation state are per run. If they were
            // left from the previous run, pages would be skipped or rerendered wrongly.
            InitializeRenderingDepth();

            await RenderApps(DefaultWatchDefinitionIds.Apps.StartAppId, cancellationToken);

            await DownloadImagesAsync(cancellationToken);
        }

        private void InitializeRenderingDepth()
        {
            _renderingDepth = 0;
            _cancelledNavigations.Clear();
            _rerenderedNavigations.Clear();
        }

        /// <summary>
        /// Creates a complete version of the watch content.
        /// </summary>
        private async Task<WatchContent> CreateFullWatchContentAsync()
        {
            var pages = await _contentCache.GetRequiredPagesAsync(Enumerable.Empty<string>(), null);
            var images = await _contentCache.GetRequiredImagesAsync(Enumerable.Empty<string>(), null);

            return CreateWatchContent(pages, images, Enumerable.Empty<string>(), Enumerable.Empty<string>(), false);
        }

        /// <summary>
        /// Creates an update of the watch content: additional pages and images (with respect to the timestamp).
        /// </summary>
        /// <param name="currentPageIds">Ids of pages that are displayed in the watch</param>
        /// <param name="currentImageIds">Ids of images that are displayed in the watch</param>
        /// <param name="timestamp">time of the last content update</param>
        private async Task<WatchContent> CreatePartialWatchContentAsync(IEnumerable<string> currentPageIds,
            IEnumerable<string> currentImageIds, DateTime? timestamp)
        {
            var pageIdsArray = currentPageIds as string[] ?? currentPageIds.ToArray();
            var imageIdsArray = currentImageIds as string[] ?? currentImageIds.ToArray();

            var pages = await _contentCache.GetRequiredPagesAsync(pageIdsArray, timestamp);
            var images = await _contentCache.GetRequiredImagesAsync(imageIdsArray, timestamp);

            var pagesToRemove = await _contentCache.GetFlaggedPageIdsAsync(pageIdsArray);
            var imagesToRemove = await _contentCache.GetFlaggedImageIdsAsync(imageIdsArray);

            return CreateWatchContent(pages, images, pagesToRemove, imagesToRemove, true);
        }

        private WatchContent CreateWatchContent(IEnumerable<WatchPage> pages, IEnumerable<WatchImage> images,
            IEnumerable<string> pagesToRemove, IEnumerable<string> imagesToRemove, bool isPartial)
        {
            return new WatchContent(START_PAGE_ID, pages, images, pagesToRemove, imagesToRemove,
                _dateTimeInfoProvider.Now, isPartial);
        }

        /// <summary>
        /// Renders a start app specified by this factory's settings.
        /// </summary>
        /// <param name="startAppId"></param>
        /// <param name="cancellationToken">CancellationToken.</param>
        private async Task RenderApps(string startAppId, CancellationToken? cancellationToken)
        {
            var startIntentId = _appDefinitionRepository[startAppId]?.InitialIntent?.Id;
            if (string.IsNullOrEmpty(startIntentId))
                return;

            var formDefinition = _targetFormResolver.Resolve(startAppId, startIntentId);
            if (formDefinition == null)
                return;

            var context = new WatchRenderingContext(formDefinition);

            await RenderForm(START_PAGE_ID, formDefinition, context, cancellationToken);
        }

        /// <summary>
        /// Renders the pages targeted by the given navigations. Renders their child pages recursively.
        /// </summary>
        /// <param name="pageId">Id of the page that holds the navigations.</param>
        /// <param name="navigations">Navigations that target the rendered pages.</param>.
        /// <param name="cancellationToken">Cancellation token.</param>
        private async Task RenderPages(string pageId, IEnumerable<WatchNavigation> navigations, CancellationToken? cancellationToken)
        {
            if (navigations != null)
            {
                var targets = navigations.ToArray();
                // The depth counts nested RenderPages calls. The start page is depth 0, so with
                // MAX_RENDERING_DEPTH = 3, pages are rendered up to three navigation levels below
                // it. Deeper navigations are only remembered, so a later visit to the same page
                // can continue from there.
                if (_renderingDepth >= MAX_RENDERING_DEPTH)
                {
                    StoreCancelledNavigations(pageId, targets);
                    return;
                }

                // The counter is shared state for the whole recursion. It must be decremented
                // after the loop, or sibling subtrees would see a depth that is too deep. An
                // exception in RenderPage other than NoConnectionException skips the decrement,
                // but it also ends the run, and InitializeRenderingDepth resets the counter.
                _renderingDepth++;

                foreach (var navigation in targets)
                    await RenderPage(navigation, cancellationToken);

                _renderingDepth--;
            }
        }

        private void StoreCancelledNavigations(string pageId, WatchNavigation[] targets)
        {
            // Navigations of a page that has already been rerendered once are not stored again.
            // This stops the same page from being cancelled and resumed over and over. An empty
            // target list is not stored either.
            if (!targets.Any() || _rerenderedNavigations.Contains(pageId))
                return;

            _cancelledNavigations[pageId] = targets;
        }

        private async Task RenderPage(WatchNavigation navigation, CancellationToken? cancellationToken)
        {
            // The page id is derived from the target form and the data object. The same form shown
            // for different objects therefore gives different pages.
            var pageId = WatchPageIdResolver.Resolve(navigation.TargetForm, navigation.CoreDataObject);

            try
            {
                var context = await CreateRenderingContextAsync(navigation, cancellationToken);

                await RenderForm(pageId, navigation.TargetForm, context, cancellationToken);
            }
            catch (NoConnectionException)
            {
                // If there is no connection, the page cannot be rendered. Unflagging keeps the
                // previously cached version, so a partial update does not delete it from the
                // watch. Other exceptions are not caught here.
                await _contentCache.UnflagPageAsync(pageId); //needed in case there is an existing page in the cache
            }
        }

        /// <summary>
        /// Renders a single page unless it already exists.
        /// Renders child pages on successful execution.
        /// </summary>
        /// <param name="pageId">Id of the rendered page.</param>.
        /// <param name="formDefinition">Form definition determining the layout and content of the rendered page.</param>.
        /// <param name="context">Context of the rendered page.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        private async Task RenderForm(string pageId, FormDefinition formDefinition, IWatchRenderingContext context,
            CancellationToken? cancellationToken)
        {
            // The hash must be compared before unflagging. Unflagging marks the page as still
            // referenced in this run, whether or not it is rendered again.
            var requiresRendering = await RequiresRenderingAsync(pageId, context.Hash);
            await _contentCache.UnflagPageAsync(pageId);

            if (requiresRendering)
            {
                var result = await GetFormRenderer(formDefinition).RenderAsync(pageId, context);
                await AddRenderingResult(result);
                // Child pages are rendered only after a fresh render, because only then are the
                // navigations known. An unchanged page instead resumes navigations that were cut
                // off by the depth limit earlier in this run.
                await RenderPages(pageId: result.Page.Id, navigations: result.Navigations, cancellationToken: cancellationToken);
            }
            else
            {
                await RerenderCancelledNavigations(pageId, cancellationToken);
            }
        }

        private async Task RerenderCancelledNavigations(string pageId, CancellationToken? cancellationToken)
        {
            // A page reached again at a shallower depth with an unchanged hash is not rendered,
            // but its remembered navigations are rendered from the current depth. This lets pages
            // that were cut off on a deep path still be included.
            if (_cancelledNavigations.TryGetValue(pageId, out IEnumerable<WatchNavigation> cancelledNavigations))
            {
                // The entry is removed and the page is recorded before recursing. Otherwise
                // reaching this page again could render the same navigations twice.
                _cancelledNavigations.Remove(pageId);
                _rerenderedNavigations.Add(pageId);
                await RenderPages(pageId, cancelledNavigations, cancellationToken);
            }
        }

        private async Task AddRenderingResult(WatchFormRenderingResult result)
        {
            await _contentCache.StorePageAsync(result.Page);

            // Image and page references are replaced, not merged. Old references are removed
            // first, so references the new render dropped no longer keep content alive.
            await _contentCache.RemoveImageReferencesAsync(result.Page.Id);
            var images = result.Images ?? Enumerable.Empty<WatchImageReference>();
            foreach (var image in images)
            {
                await _contentCache.AddImageReferenceAsync(result.Page.Id, image.ImageId);
                // Images are only collected here and downloaded in batches after the whole tree is
                // rendered. The HashSet keeps each reference once, even when many pages share it.
                if (await RequiresDownloadingAsync(image))
                    _requiredImages.Add(image);
            }

            await _contentCache.RemovePageReferencesAsync(result.Page.Id);
            var navigations = result.Navigations ?? Enumerable.Empty<WatchNavigation>();
            foreach (var navigation in navigations)
            {
                var targetId = WatchPageIdResolver.Resolve(navigation.TargetForm, navigation.CoreDataObject);
                await _contentCache.AddPageReferenceAsync(result.Page.Id, targetId);
            }
        }

        private async Task<bool> RequiresRenderingAsync(string pageId, string hash)
        {
            // A context with no hash cannot be compared, so it is always rendered. The same
            // applies when the page is not cached, since a null old hash differs from any non-null
            // hash.
            if (hash == null)
                return true;

            var oldPage = await _contentCache.GetPageAsync(pageId);
            return oldPage?.Hash != hash;
        }

        private IWatchFormRenderer GetFormRenderer(FormDefinition formDefinition)
        {
            // Renderers are cached per form definition. The cache is session-aware, so renderers
            // are not reused across sessions.
            if (!_renderers.TryGetValue(formDefinition, out IWatchFormRenderer renderer))
            {
                renderer = _watchRendererFactory.CreateFormRenderer(formDefinition, FormState.Read);
                _renderers[formDefinition] = renderer;
            }
            return renderer;
        }

        private async Task<IWatchRenderingContext> CreateRenderingContextAsync(WatchNavigation navigation,
                CancellationToken? cancellationToken)
        {
            var context = new WatchRenderingContext(navigation.TargetForm);

            foreach (var item in GetMassDataContextItemDefinitions(navigation))
            {
                // IMAGE_BATCH_SIZE is also passed as the mass data limit, so each context item
                // loads at most 10 objects.
                var massData = await _dataLoader.LoadMassDataAsync(item.Item2, IMAGE_BATCH_SIZE, cancellationToken);
                if (massData?.Objects != null)
                {
                    // SetCustomFieldHandlers is lazy and yields each object after changing it. The
                    // handlers are applied when CoreMassData enumerates the sequence.
                    massData = new CoreMassData(SetCustomFieldHandlers(massData.Objects));
                    context.SetMassData(item.Item1.Name, massData);
                }
            }

            if (navigation.CoreDataObject != null)
                context.SetDataObject(navigation.CoreDataObject);

            return context;
        }

        private IEnumerable<ICoreDataObject> SetCustomFieldHandlers(IEnumerable<ICoreDataObject> coreDataObjects)
        {
            foreach (var coreDataObject in coreDataObjects)
            {
                if (coreDataObject.ObjectType.Name == LorleRix.DomainEntity.ObjectTypeNames.Appointment)
                    coreDataObject.SetCustomFieldHandler(LorleRix.DomainEntity.FieldNames.DefaultDescription, DorvaLin.Core.DSL.Model.Data.FieldType.String, _appointmentDescriptionHandler);

                if (coreDataObject.ObjectType.Name == LorleRix.DomainEntity.ObjectTypeNames.PhoneCall)
                    coreDataObject.SetCustomFieldHandler(LorleRix.DomainEntity.FieldNames.DefaultDescription, DorvaLin.Core.DSL.Model.Data.FieldType.String, _phoneCallDescriptionHandler);

                
                yield return coreDataObject;
            }
        }

        /// <summary>
        /// Returns the context entry definitions that have a mass data context item definition.
        /// </summary>
        /// <param name="navigation">The navigation with the form definition.</param>
        /// <returns>An enumerable of context element definitions with their mass data context item definition.</returns>
        private static IEnumerable<(ContextEntryDefinition, MassDataContextItemDefinition)> GetMassDataContextItemDefinitions(WatchNavigation navigation)
        {
            var contextEntryDefinitions = navigation.TargetForm?.Context?.Entries ?? Enumerable.Empty<ContextEntryDefinition>();
            foreach (var contextEntryDefinition in contextEntryDefinitions)
            {
                if (contextEntryDefinition.Item is MassDataContextItemDefinition temp)
                    yield return (contextEntryDefinition, temp);
            }
        }

        /// <summary>
        /// Downloads all images that are required by this factory.
        /// </summary>
        /// <param name="cancellationToken">CancellationToken.</param>
        private async Task DownloadImagesAsync(CancellationToken? cancellationToken)
        {
            await DownloadImagesBatchedAsync(_requiredImages, cancellationToken);
            // The set is cleared even when some downloads returned null. Such images are collected
            // again on a later run if their hash still does not match the cache.
            _requiredImages.Clear();
        }

        /// <summary>
        /// Downloads all images that are required by this factory in batches of size 10.
        /// </summary>
        /// <param name="imagesToDownload">Images that are to be downloaded</param>
        /// <param name="cancellationToken">CancellationToken.</param>
        private async Task DownloadImagesBatchedAsync(IEnumerable<WatchImageReference> imagesToDownload,
            CancellationToken? cancellationToken)
        {
            foreach (var batch in imagesToDownload.Chunk(IMAGE_BATCH_SIZE))
            {
                // Up to 10 downloads run concurrently in each batch. Batches run one after
                // another. For example, 25 images give batches of 10, 10 and 5.
                var downloadTasks = batch.Select(async image => await DownloadImageReferenceAsync(image, cancellationToken));
                var downloadedImages = await Task.WhenAll(downloadTasks);

                // A null result means no loader produced content, either because the reference
                // type is unknown or because the loader returned null. Such images are not stored.
                foreach (var downloadedImage in downloadedImages.Where(downloadedImage => downloadedImage != null))
                    await _contentCache.StoreImageAsync(downloadedImage);
            }
        }

        /// <summary>
        /// Downloads an image referenced by an image reference.
        /// </summary>
        /// <param name="image">Reference to the image to be downloaded.</param>
        /// <param name="cancellationToken">CancellationToken.</param>
        /// <returns>The downloaded watch image.</returns>
        private async Task<WatchImage> DownloadImageReferenceAsync(WatchImageReference image,
            CancellationToken? cancellationToken)
        {
            byte[] content = null;
            if (image is AppIconWatchImageReference appIconImageRef)
            {
                content = await _imageLoader.LoadAppIconAsync(appIconImageRef.AppId, cancellationToken);
            }
            else if (image is ObjectTypeIconWatchImageReference objectTypeIconImageRef)
            {
                content = await _imageLoader.LoadObjectTypeIconAsync(objectTypeIconImageRef.ObjectType, cancellationToken);
            }

            return (content != null) ? new WatchImage(image.ImageId, GetImageHash(image), content) : null;
        }

        private async Task<bool> RequiresDownloadingAsync(WatchImageReference imageReference)
        {
            var imageHash = GetImageHash(imageReference);
            // Without a hash, the cached version cannot be compared, so the image is always
            // downloaded.
            if (imageHash == null)
                return true;

            var oldImage = await _contentCache.GetImageAsync(imageReference.ImageId);
            return oldImage?.Hash != imageHash;
        }

        private string GetImageHash(WatchImageReference image)
        {
            switch (image)
            {
                case AppIconWatchImageReference appIconImageRef:
                    // Null-conditional only guards a missing app definition. Icon itself is
                    // dereferenced directly.
                    return _appDefinitionRepository[appIconImageRef.AppId]?.Icon.Hash;

                case ObjectTypeIconWatchImageReference objectTypeIconImageRef:
                    if (_typeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeIconImageRef.ObjectType, out var definition))
                        return definition.Icons.RecordIcon.Hash;
                    break;
            }

            return null;
        }
    }
}
