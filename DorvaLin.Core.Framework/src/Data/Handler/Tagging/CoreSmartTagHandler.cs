/*
 * Serves a data object's tags from the backend's smart tags and lets user tags be edited locally
 * until the object is saved. For a non-editable object, type and source filters go straight to the
 * backend. For an editable object, every tag is loaded once and cached, the editor's pending
 * user-tag additions and removals are overlaid, and filtering happens in memory. Editor changes
 * are copied into the saving data object and re-raised as Changed. After a save, the cache and the
 * editor are dropped so the next read reloads from the backend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using JetBrains.Annotations;
using DorvaLin.Core.Framework.Data.Tagging;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Tagging;
using SmartTag = LorleRix.DomainEntity.Tagging.SmartTag;

namespace DorvaLin.Core.Framework.Data.Handler.Tagging
{
    internal class CoreSmartTagHandler : CoreDataHandlerBase, ICoreTagHandler
    {
        private readonly ICoreTagRepository _coreTagRepository;

        /// <summary>
        /// Only for properly loading tags later
        /// </summary>
        private readonly IBackend _backend;

        /// <summary>
        /// Unfiltered smart tags of an editable object, loaded on the first read so any type or
        /// source filter can be served from memory; null means not loaded yet.
        /// </summary>
        private IReadOnlyCollection<ICoreTag> _backendCoreTags;

        /// <summary>
        /// Pending user-tag edits; once set, its added and removed titles are overlaid on every
        /// editable read until the next save clears it.
        /// </summary>
        private CoreSmartUserTagEditor _coreUserTagEditor;

        /// <summary>
        /// prevent multiple parallel creation of CoreSmartUserTagEditor, which potentially result in duplicated user tags when tags are added
        /// </summary>
        private Task<CoreSmartUserTagEditor> _createUserTagEditorTask;

        public bool Available => true;

        /// <summary>
        /// Follows the data object's editing state and decides both the read path in GetTagsAsync
        /// and whether an editor can be created.
        /// </summary>
        public bool Editable => CoreDataObject.IsEditingObject;

        public bool IsSmart => true;

        private static readonly ILogger Logger = LogManager.Get<CoreSmartTagHandler>();

        public CoreSmartTagHandler([NotNull] ICoreTagRepository coreTagRepository,
            [NotNull] IBackend backend,
            [NotNull] [ItemCanBeNull] ICoreDataObject coreDataObject)
            : base(coreDataObject)
        {
            _coreTagRepository = coreTagRepository;
            _backend = backend;
        }

        public async Task<ICoreTagCollection> GetAllAsync() => await GetTagsAsync(null, null);

        public async Task<ICoreTagCollection> GetFilteredAsync(CoreTagType? type, string source) =>
            await GetTagsAsync(type, source);

        /// <summary>
        /// Any failure is logged and reported as an empty collection, so callers see a load error
        /// the same way as an object without tags.
        /// </summary>
        private async Task<ICoreTagCollection> GetTagsAsync(CoreTagType? type, string source)
        {
            IEnumerable<ICoreTag> tags;

            try
            {
                if (!Editable)
                {
                    return new CoreTagCollection((await LoadSmartTagsAsync(GetSmartTagType(type), source))
                        .Select(CoreTag.CreateSmart)
                        .NotNull());
                }

                // The cache is filled without type or source so that later calls with different
                // filters reuse it.
                if (_backendCoreTags == null)
                {
                    _backendCoreTags = (await LoadSmartTagsAsync())
                        .Select(CoreTag.CreateSmart)
                        .NotNull()
                        .ToArray();
                }

                // The overlay is applied to a fresh enumeration on each call, leaving the cache as
                // the plain backend state.
                tags = ApplyDirtyUserTags(_backendCoreTags);

                // filter based on source for all kinds of tags and CoreTagType filter for non CoreTag.User tag source
                return new CoreTagCollection(FilterTags(tags, type, source));
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to load SmartTags for {CoreDataObject.ObjectTypeName} " +
                             $"with GUID {CoreDataObject.GGUID}", ex);
                return CoreTagCollection.Empty;
            }
        }

        private IEnumerable<ICoreTag> FilterTags(IEnumerable<ICoreTag> tags, CoreTagType? type, string source)
        {
            // Built at most once per call, on the first tag that needs a wildcard match, and
            // reused for the rest of the lazy enumeration.
            Regex sourceMatchRegex = null;
            bool FilterByType(ICoreTag tag) => !type.HasValue || type == tag.Type;

            bool FilterBySource(ICoreTag tag)
            {
                // A null, blank or "*" filter matches every tag, including tags with a null
                // source.
                if (string.IsNullOrWhiteSpace(source) || source == "*")
                {
                    return true;
                }

                if (tag?.Source == null)
                {
                    return false;
                }

                if (source.Contains("*"))
                {
                    // Only the asterisk becomes a wildcard, and the match is anchored and
                    // case-insensitive: "mail*" becomes ^mail.*$, which matches "Mail-Import" but
                    // not "xmail".
                    sourceMatchRegex ??= new Regex(
                        "^" + Regex.Escape(source).Replace("\\*", ".*") + "$",
                        RegexOptions.IgnoreCase);

                    return sourceMatchRegex.IsMatch(tag.Source);
                }

                // The second comparison trims only the filter, so " Import " matches a tag source
                // "Import" but not " Import".
                return source.Equals(tag.Source, StringComparison.CurrentCultureIgnoreCase) ||
                       source.Trim().Equals(tag.Source, StringComparison.CurrentCultureIgnoreCase);
            }

            // A null input yields an empty sequence rather than null.
            return tags?.Where(tag => FilterByType(tag) && FilterBySource(tag)) ?? Array.Empty<ICoreTag>();
        }

        /// <summary>
        /// A null input, and any value not listed below, maps to null, which LoadSmartTagsAsync
        /// passes on as no type filter.
        /// </summary>
        private SmartTagType? GetSmartTagType(CoreTagType? coreTagType)
        {
            if (coreTagType == null) return null;

            switch (coreTagType)
            {
                case CoreTagType.User:
                    return SmartTagType.User;
                case CoreTagType.ThirdParty:
                    return SmartTagType.ThirdParty;
                // Aia tags are the backend's aia smart tags.
                case CoreTagType.Aia:
                    return SmartTagType.Aia;
            }

            return null;
        }

        /// <summary>
        /// Concurrent callers that arrive while the editor is still being built await the same
        /// task, so only one editor is created. The finally clears the task on success and on
        /// failure, so a failed attempt is retried on the next call, and a successful one is served
        /// from _coreUserTagEditor.
        /// </summary>
        public async Task<ICoreUserTagEditor> GetUserTagEditorAsync()
        {
            if (!Editable)
            {
                throw new CoreTagEditingUnavailableException(
                    $"Smart user tags cannot be edited for {CoreDataObject.ObjectTypeName} " +
                    $"with GUID {CoreDataObject.GGUID} " +
                    $"because the DataObject is not editable");
            }

            if (_coreUserTagEditor != null)
            {
                return _coreUserTagEditor;
            }

            try
            {
                _coreUserTagEditor = await (_createUserTagEditorTask ??= CreateUserTagEditor());
                return _coreUserTagEditor;
            }
            finally
            {
                _createUserTagEditorTask = null;
            }
        }

        public event EventHandler Changed;

        /// <summary>
        /// create an ICoreUserTagEditor by loading smart user tags from backend
        /// </summary>
        /// <exception cref="CoreTagEditingUnavailableException">if tags could not be loaded</exception>
        private async Task<CoreSmartUserTagEditor> CreateUserTagEditor()
        {
            // Only user-type smart tags are loaded. Any failure is logged and rethrown as
            // CoreTagEditingUnavailableException, which GetUserTagEditorAsync passes on to its
            // caller.
            try
            {
                IEnumerable<SmartTag> loadedSmartTags = await LoadSmartTagsAsync(SmartTagType.User);
                var smartTags = new CoreSmartUserTagEditor(_coreTagRepository,
                    loadedSmartTags.Select(CoreUserTag.CreateSmart).NotNull());
                smartTags.Changed += OnUserTagsChanged;
                return smartTags;
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to load smart user tags for editing for {CoreDataObject.ObjectTypeName} " +
                             $"with GUID {CoreDataObject.GGUID}", ex);
                throw new CoreTagEditingUnavailableException(
                    $"Smart user tags could not be loaded for {CoreDataObject.ObjectTypeName} " +
                    $"with GUID {CoreDataObject.GGUID}", ex);
            }
        }

        /// <summary>
        /// loads smart tags from backend
        /// </summary>
        private async Task<IEnumerable<SmartTag>> LoadSmartTagsAsync(SmartTagType? type = null, string source = null)
        {
            // A new object has nothing stored on the backend yet, so no request is made.
            if (CoreDataObject.IsNew)
            {
                return Enumerable.Empty<SmartTag>();
            }

            return await _backend.GetDataObjectSmartTags(CoreDataObject.ObjectTypeName,
                CoreDataObject.GGUID, type, source);
        }

        protected override Task OnAfterSaveAsync()
        {
            // Unsubscribing keeps the discarded editor from writing into the saving object.
            // Clearing both fields makes the next read and the next editor request reload from the
            // backend.
            if (_coreUserTagEditor != null)
            {
                _coreUserTagEditor.Changed -= OnUserTagsChanged;
            }

            _backendCoreTags = null;
            _coreUserTagEditor = null;

            return base.OnAfterSaveAsync();
        }

        protected override Task OnAfterSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject)
        {
            RaiseChanged(); //the editing DataHandler will trigger an OnChanged and commit/map dirty made tags

            return base.OnAfterSaveEditableCopyAsync(editingCoreDataObject);
        }

        private void OnUserTagsChanged(object sender, EventArgs eventArgs)
        {
            // dirty made UserTag changes (added and removed) are stored in SavingDataObject.AddedUserTags and SavingDataObject.RemovedUserTags
            // this is the input for tag resolving at the backend
            // it's save to access _coreUserTagEditor because it will be assigned before invoking OnTagsChanged on creation
            if (_coreUserTagEditor != null && TryGetSavingDataObject(out SavingDataObject savingDataObject))
            {
                savingDataObject.SetAddedUserTags(_coreUserTagEditor.AddedTags);
                savingDataObject.SetRemovedUserTags(_coreUserTagEditor.RemovedTags);
            }

            RaiseChanged();
        }

        private void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Without an editor the tags pass through unchanged.
        /// </summary>
        private IEnumerable<TTag> ApplyDirtyUserTags<TTag>(IEnumerable<TTag> tags) where TTag : ICoreTag =>
            _coreUserTagEditor?.ApplyDirtyUserTags(tags) ?? tags;

        private class CoreSmartUserTagEditor : ICoreUserTagEditor
        {
            private readonly ICoreTagRepository _coreTagRepository;
            /// <summary>
            /// Both pending sets compare titles ignoring case, so "Urgent" and "urgent" count as
            /// one tag.
            /// </summary>
            private readonly HashSet<string> _addedTags = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            private readonly HashSet<string> _removedTags = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            /// <summary>
            /// Titles of the user tags loaded from the backend when the editor was created; they
            /// stay fixed for the editor's lifetime.
            /// </summary>
            private readonly HashSet<string> _currentTagTitles;

            private readonly IReadOnlyList<ICoreUserTag> _currentTags;

            public event EventHandler Changed;

            public IEnumerable<string> AddedTags => _addedTags;
            public IEnumerable<string> RemovedTags => _removedTags;

            /// <summary>
            /// Recomputed on every access from the loaded tags plus the pending changes.
            /// </summary>
            public IReadOnlyList<ICoreUserTag> Tags => ApplyDirtyUserTags(_currentTags).ToArray();

            public async Task<IReadOnlyList<ICoreUserTag>> GetAllTagsAsync() => await _coreTagRepository.GetUserTagsAsync();

            public CoreSmartUserTagEditor(ICoreTagRepository coreTagRepository,
                IEnumerable<ICoreUserTag> tags)
            {
                _coreTagRepository = coreTagRepository;
                _currentTags = new List<ICoreUserTag>(tags);
                _currentTagTitles = new HashSet<string>(_currentTags.Select(tag => tag.Title),
                    StringComparer.OrdinalIgnoreCase);
            }

            public void Add(string tag)
            {
                Apply(new[] { tag }, Array.Empty<string>());
            }

            public void Add(ICoreUserTag tag) => Add(tag.Title);

            public void Remove(ICoreUserTag tag)
            {
                Apply(Array.Empty<string>(), new[] { tag.Title });
            }

            public void Replace(IEnumerable<ICoreUserTag> tags) => Replace(tags.Select(tag => tag.Title));

            /// <summary>
            /// Every new title is applied as an addition, and every loaded or pending title that is
            /// missing from the new list is applied as a removal. With loaded {A,B}, pending added
            /// {C} and Replace([B,D]), the result is added {D} and removed {A}.
            /// </summary>
            public void Replace(IEnumerable<string> tags)
            {
                // obtain user tags for backend data object tags by substracting existing backend tags and userTags
                string[] newCurrentTags = tags.ToArray();
                string[] newAddedTags = _currentTagTitles.Concat(_addedTags)
                    .Except(newCurrentTags, StringComparer.OrdinalIgnoreCase).ToArray();
                Apply(newCurrentTags, newAddedTags);
            }

            public void Clear()
            {
                // Applies every loaded and pending title as a removal, leaving added empty and
                // removed equal to all loaded titles.
                Apply(Array.Empty<string>(), _currentTagTitles.Concat(_addedTags).ToArray());
            }

            /// <summary>
            /// Additions are processed before removals. Adding a title that is pending removal only
            /// cancels that removal, and adding a title that is already loaded does nothing. For
            /// example, loaded {A}, then Remove(A), then Add(A) leaves both sets empty. Removals
            /// mirror this. Changed fires once per call, and only if a set actually changed.
            /// </summary>
            private void Apply(IReadOnlyCollection<string> addedTags, IReadOnlyCollection<string> removedTags)
            {
                bool changed = false;
                foreach (string tag in addedTags)
                {
                    if (!_currentTagTitles.Contains(tag) && !_removedTags.Contains(tag))
                    {
                        changed |= _addedTags.Add(tag);
                    }

                    changed |= _removedTags.Remove(tag);
                }

                foreach (string tag in removedTags)
                {
                    if (_currentTagTitles.Contains(tag) && !_addedTags.Contains(tag))
                    {
                        changed |= _removedTags.Add(tag);
                    }

                    changed |= _addedTags.Remove(tag);
                }

                if (changed)
                {
                    Changed?.Invoke(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Only user-type tags whose title is pending removal are dropped, and tags of other
            /// types with the same title are kept. Each pending addition is appended as a newly
            /// created smart user tag.
            /// </summary>
            public IEnumerable<TTag> ApplyDirtyUserTags<TTag>(IEnumerable<TTag> tags) where TTag : ICoreTag =>
                tags.Where(tag => tag.Type != CoreTagType.User || !_removedTags.Contains(tag.Title))
                    .Concat(_addedTags.Select(tag => (TTag) CoreUserTag.CreateSmart(tag)));
        }
    }
}
