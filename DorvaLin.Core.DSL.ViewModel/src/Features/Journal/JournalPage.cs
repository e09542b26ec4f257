/*
 * Shows the paged change journal of one data object: a header with a close action, a list of
 * changes grouped by user and edit time, and a web-view preview with a word-level diff of the
 * selected change. LoadNextPageAsync fetches pages from the backend, and CreateItems turns the
 * entries into group header and entry view models through JournalEntryGroup. AppendPage then adds
 * them on the main thread to ListItems, which the list draws through JournalListRenderer.
 * Selecting an entry builds a diff with HTML spans, which is posted to preview.html over a bridged
 * channel once that page reports it is initialized. Tapping the detail opens JournalDetailsPage on
 * the same hosting session, and OnUnload disposes the session and the channel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VelreRa.Extensions;
using MimeKit.Text;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Header;
using DorvaLin.Core.Framework.Common.Controls.List;
using DorvaLin.Core.Framework.Common.Controls.Panel;
using DorvaLin.Core.Framework.Common.Controls.Text;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Common.Web.Interop;
using DorvaLin.Core.Framework.Common.Web.Interop.Bridge;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Controls.Web;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget.Container.Layouter;
using DorvaLin.Core.Framework.Widget.List.Scrolling;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Journal;

namespace DorvaLin.Core.DSL.ViewModel.Features.Journal
{
    /// <summary>
    /// Page that builds its controls only when CreateContent is enumerated; that call also starts
    /// the first journal load and the web hosting for the preview.
    /// </summary>
    internal sealed class JournalPage : CrossPage, ICrossPageWithControlContent
    {
        private readonly ICrossControlFactory _crossControlFactory;

        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        private readonly IBackend _backend;

        private readonly IDateFormatter _dateFormatter;

        private readonly IValueFormatterService _valueFormatterService;

        private readonly IWebViewChannelBuilderFactory _webViewChannelBuilderFactory;

        private readonly IWebHostingSessionFactory _webHostingSessionFactory;

        private readonly IWindowManager _windowManager;

        private readonly IPopupViewModelFactory _popupViewModelFactory;

        /// <summary>
        /// Stays null when no object type was given or the repository has no definition for it;
        /// field changes are then formatted without a field definition.
        /// </summary>
        private readonly IObjectTypeDefinition _objectTypeDefinition;

        /// <summary>
        /// Null when the constructor got no object type; it is passed to the backend as it is.
        /// </summary>
        private readonly ObjectTypeName _objectTypeName;

        private readonly GUID _guid;

        private ICrossHeaderControl _header;

        private ICrossLayoutableContainerControl _container;

        private ICrossRenderableListControl<JournalItemViewModel> _listControl;

        private ICrossLabelControl _emptyListLabelControl;

        /// <summary>
        /// Handed to PagingScrollHandler together with a function that returns the current item
        /// count.
        /// </summary>
        private const int PAGING_ITEMS_THRESHOLD = 10;

        /// <summary>
        /// A response with fewer entries than this marks the journal as fully loaded.
        /// </summary>
        private const int PAGE_SIZE = 50;

        private PagingScrollHandler _scrollHandler;

        /// <summary>
        /// Stops overlapping requests from the initial load and repeated scroll boundary events.
        /// </summary>
        private bool _loadingInProgress;

        /// <summary>
        /// Number of pages loaded so far; the backend is asked for _currentPage + 1, so the first
        /// request is for page 1.
        /// </summary>
        private int _currentPage;

        private bool _lastPageLoaded;

        /// <summary>
        /// Kept across pages so that entries of one edit session split by a page boundary still
        /// join the same group and get no second header.
        /// </summary>
        private JournalEntryGroup _lastGroup;

        private ICrossWebViewControl _previewControl;

        /// <summary>
        /// Set when the web page reports diffViewerInitialized; until then no values are posted and
        /// the selected diff waits in _currentlySelectedDiff.
        /// </summary>
        private bool _previewInitialized;

        private IWebHostingSession _webHostingSession;

        private IBridgedWebViewChannel _channel;

        /// <summary>
        /// Kept so it can be sent once the web page initializes and so the details popup can show
        /// it; null hides the preview.
        /// </summary>
        private JournalEntryDiff _currentlySelectedDiff;

        /// <summary>
        /// CSS class names used in the span markup of the diff strings sent to the web pages.
        /// </summary>
        private const string ATTRIBUTE_ADDED = "added";

        private const string ATTRIBUTE_REMOVED = "removed";

        /// <summary>
        /// Bound to the list control; it is changed only inside main-thread dispatcher calls in
        /// AppendPage.
        /// </summary>
        private ObservableCollection<JournalItemViewModel> ListItems { get; } = new ObservableCollection<JournalItemViewModel>();

        public JournalPage(
            ICrossControlFactory crossControlFactory,
            IMainThreadDispatcher mainThreadDispatcher,
            IBackend backend,
            IDateFormatter dateFormatter,
            IValueFormatterService valueFormatterService,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IWebViewChannelBuilderFactory webViewChannelBuilderFactory,
            IWebHostingSessionFactory webHostingSessionFactory,
            IWindowManager windowManager,
            IPopupViewModelFactory popupViewModelFactory,
            ObjectType objectType,
            GUID guid)
        {
            _crossControlFactory = crossControlFactory;
            _mainThreadDispatcher = mainThreadDispatcher;
            _backend = backend;
            _dateFormatter = dateFormatter;
            _valueFormatterService = valueFormatterService;
            _webViewChannelBuilderFactory = webViewChannelBuilderFactory;
            _webHostingSessionFactory = webHostingSessionFactory;
            _windowManager = windowManager;
            _popupViewModelFactory = popupViewModelFactory;
            _objectTypeName = objectType?.Name;
            _guid = guid;

            // TryGetObjectTypeDefinition may set its out value on failure, so the field is reset
            // to null explicitly.
            if (objectType == null || !objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out _objectTypeDefinition))
            {
                _objectTypeDefinition = null;
            }
        }

        /// <summary>
        /// Iterator: nothing is created until the caller enumerates, and enumerating the second
        /// element starts the first page load.
        /// </summary>
        public IEnumerable<CrossPageElement> CreateContent()
        {
            yield return new CrossPageElement(CreateHeader(), CrossPageElementSizing.Wrap);
            yield return new CrossPageElement(CreateLayoutContainer(), CrossPageElementSizing.Fill);
        }

        private ICrossHeaderControl CreateHeader()
        {
            _header = _crossControlFactory.CreateHeader();
            _header.Title = Strings.DataObjectJournalPageCaption;

            // The close action uses RequestClose of the page base.
            _header.LeftActions = new ICrossHeaderActionItem[] { new StandardHeaderTextActionItem(Strings.DialogClose, RequestClose) };
            // The progress bar may already exist before the header; OnProgressBarChanged covers
            // later changes.
            _header.ProgressBar = ProgressBar;
            return _header;
        }

        /// <summary>
        /// The header is created lazily, so the null check covers progress bar changes that arrive
        /// before CreateContent runs.
        /// </summary>
        protected override void OnProgressBarChanged()
        {
            if (_header != null)
            {
                _header.ProgressBar = ProgressBar;
            }
            base.OnProgressBarChanged();
        }

        /// <summary>
        /// The layouter finds the children by their platform view type rather than by their index,
        /// so the order of Children does not matter to it.
        /// </summary>
        private ICrossControl CreateLayoutContainer()
        {
            _listControl = CreateList();
            _emptyListLabelControl = CreateEmptyListLabel();
            _previewControl = CreatePreview();

            _container = _crossControlFactory.CreateLayoutableContainer();
            _container.Layouter = new JournalLayouter();
            _container.BackgroundColor = Colors.FormRecordBackground;
            _container.Children = new ICrossControl[] { _listControl, _emptyListLabelControl, _previewControl };

            // Started without awaiting; the list and the empty label stay hidden until the first
            // response shows whether there are any items.
            LoadNextPageAsync().Forget();

            return _container;
        }

        /// <summary>
        /// Places the list and the empty label at the same padded top-left position and the
        /// preview, when visible, at the bottom. Layout uses the sizes that Measure stored, so
        /// Measure must run first.
        /// </summary>
        private class JournalLayouter : LayouterBase
        {
            private const int PADDING = 16;

            private const int PREVIEW_HEIGHT_PERCENT = 50;

            /// <summary>
            /// Upper bound on the preview height in layout units, whatever the container height is.
            /// </summary>
            private const int PREVIEW_MAX_HEIGHT = 200;

            private double _previewHeight;

            private double _containerWidth;

            private double _containerHeight;

            /// <summary>
            /// Worked example for a 400 x 600 container: the list width is 368 and the maximum
            /// height 568; with the preview visible its height is min(200, 284) = 200 and the list
            /// gets 568 - 200 - FormMargin. With the preview hidden the list gets all 568. The
            /// whole container size is always returned.
            /// </summary>
            public override CrossSize Measure(CrossSizeSpec sizeSpec, CrossSize visibleSize)
            {
                // Without a known width nothing can be sized, so the layouter reports an empty
                // size and leaves the children unmeasured.
                if (sizeSpec.WidthSpec.Unspecified)
                {
                    return CrossSize.Empty;
                }

                _containerWidth = sizeSpec.WidthSpec.Dimension;
                _containerHeight = sizeSpec.HeightSpec.Dimension;

                // Math.Max keeps the sizes at zero or above when the container is smaller than
                // both paddings together.
                var listViewWidth = Math.Max(0, sizeSpec.WidthSpec.Dimension - (2 * PADDING));
                var listViewMaxHeight = Math.Max(0, sizeSpec.HeightSpec.Dimension - (2 * PADDING));

                var listView = Children.FirstOrDefault((ICrossView child) => { return child.PlatformViewIs<ICrossRenderableListControl>(); });
                if (listView == null)
                {
                    return CrossSize.Empty;
                }

                var noItemsLabel = Children.FirstOrDefault(child => child.PlatformViewIs<ICrossLabelControl>());
                // The empty label always gets the full padded area, because the preview is never
                // shown while the list is empty.
                noItemsLabel?.Measure(new CrossSizeSpec(CrossDimensionSpec.CreateExact(listViewWidth), CrossDimensionSpec.CreateExact(listViewMaxHeight)));

                var previewControl = Children.FirstOrDefault(child => child.PlatformViewIs<ICrossWebViewControl>());
                if (previewControl == null || !previewControl.IsVisible)
                {
                    _previewHeight = 0;
                    listView.Measure(new CrossSizeSpec(CrossDimensionSpec.CreateExact(listViewWidth), CrossDimensionSpec.CreateExact(listViewMaxHeight)));
                }
                else
                {
                    // Takes half of the available height, capped at PREVIEW_MAX_HEIGHT, so small
                    // screens keep half the space for the list.
                    _previewHeight = Math.Min(PREVIEW_MAX_HEIGHT, listViewMaxHeight * 0.5);
                    var listViewHeight = listViewMaxHeight - _previewHeight - DorvaLin.Core.Base.Resource.Dimensions.FormMargin;

                    listView.Measure(new CrossSizeSpec(CrossDimensionSpec.CreateExact(listViewWidth), CrossDimensionSpec.CreateExact(listViewHeight)));
                    previewControl.Measure(new CrossSizeSpec(CrossDimensionSpec.CreateExact(listViewWidth), CrossDimensionSpec.CreateExact(_previewHeight)));
                }

                return new CrossSize(_containerWidth, _containerHeight);
            }

            /// <summary>
            /// The list and the empty label overlap on purpose: LoadNextPageAsync keeps exactly one
            /// of them visible.
            /// </summary>
            public override void Layout(CrossRect rect)
            {
                var listView = Children.FirstOrDefault((ICrossView child) => { return child.PlatformViewIs<ICrossRenderableListControl>(); });
                if (listView != null)
                {
                    listView.Layout(new CrossRect(PADDING, PADDING, listView.Size.Width, listView.Size.Height));
                }

                var noItemsLabel = Children.FirstOrDefault(child => child.PlatformViewIs<ICrossLabelControl>());
                if (noItemsLabel != null)
                {
                    noItemsLabel.Layout(new CrossRect(PADDING, PADDING, noItemsLabel.Size.Width, noItemsLabel.Size.Height));
                }

                var previewControl = Children.FirstOrDefault(child => child.PlatformViewIs<ICrossWebViewControl>());
                // Bottom-aligned preview: in the 600-high example y = 600 - 200 - 16 = 384; with
                // the preview hidden its height is 0.
                previewControl?.Layout(new CrossRect(PADDING, _containerHeight - _previewHeight - PADDING, _containerWidth - (2 * PADDING), _previewHeight));
            }
        }

        /// <summary>
        /// The list starts hidden; KeepSelectedItemHighlighting keeps the row of the previewed
        /// entry marked while the preview is open.
        /// </summary>
        private ICrossRenderableListControl<JournalItemViewModel> CreateList()
        {
            var listControl = _crossControlFactory.CreateRenderableList<JournalItemViewModel>();
            listControl.ItemHighlightingEnabled = true;
            listControl.KeepSelectedItemHighlighting = true;
            listControl.ItemSeparatorsVisible = false;
            listControl.ListRenderer = new JournalListRenderer();
            listControl.Items = ListItems;
            // Selection runs asynchronously because building the preview may await a post to the
            // web page.
            listControl.ItemSelectedCommand = new AsyncCommand<JournalItemViewModel>(OnJournalItemSelectedAsync);
            listControl.Visible = false;
            AttachScrollHandler(listControl);
            return listControl;
        }

        private ICrossLabelControl CreateEmptyListLabel()
        {
            var emptyListLabelControl = _crossControlFactory.CreateLabel();
            // Hidden at first; LoadNextPageAsync shows it when the first page is empty or swaps
            // its text for a load error.
            emptyListLabelControl.Visible = false;
            emptyListLabelControl.Multiline = true;
            emptyListLabelControl.Text = Strings.DataObjectJournalEmptyMessage;

            return emptyListLabelControl;
        }

        /// <summary>
        /// The preview is always cleared first, so selecting a group header or an entry without
        /// preview hides whatever was shown before.
        /// </summary>
        private async Task OnJournalItemSelectedAsync(JournalItemViewModel journalItemViewModel)
        {
            ClearPreview();

            if (!(journalItemViewModel is JournalEntryViewModel entryViewModel) || !entryViewModel.CanPreview)
            {
                return;
            }

            var diff = CreateDiff(entryViewModel);
            await SetPreviewAsync(diff);
        }

        private void AttachScrollHandler(ICrossRenderableListControl<JournalItemViewModel> listControl)
        {
            // The count is read through a lambda, so the handler always sees the current number of
            // items as pages are appended.
            _scrollHandler = new PagingScrollHandler(PAGING_ITEMS_THRESHOLD, () => ListItems.Count);
            _scrollHandler.BoundaryReached += OnListScrollBoundaryReached;
            listControl.ScrollHandler = _scrollHandler;
        }

        private void OnListScrollBoundaryReached(object sender, EventArgs eventArgs)
        {
            LoadNextPageAsync().Forget();
        }

        /// <summary>
        /// Returns at once while a request runs or after the last page. On success it advances the
        /// page counter, appends the items and toggles the list and empty label visibility on the
        /// main thread.
        /// </summary>
        private async Task LoadNextPageAsync()
        {
            if (_loadingInProgress || _lastPageLoaded)
            {
                return;
            }

            ProgressTracker?.Start();

            _loadingInProgress = true;

            JournalEntries entries;

            // Any exception ends this load. The finally block still resets the flag and the
            // progress before the return, and _currentPage stays unchanged, so a later boundary
            // event asks for the same page again.
            try
            {
                entries = await _backend.GetDataObjectJournal(_objectTypeName, _guid, _currentPage + 1, PAGE_SIZE);
            }
            catch
            {
                _mainThreadDispatcher.Invoke(() =>
                {
                    // The error text replaces the empty message only when nothing is loaded yet;
                    // with items already shown the failure leaves the list as it is.
                    if (_emptyListLabelControl != null && !ListItems.Any())
                    {
                        _emptyListLabelControl.Text = Strings.ErrorMessageDataCanNotBeLoaded;
                        _emptyListLabelControl.Visible = true;
                    }
                });
                return;
            }
            finally
            {
                _loadingInProgress = false;
                ProgressTracker?.Finish();
            }

            _currentPage++;
            // With 50 entries more pages may follow; with 37 the journal is done. A last page of
            // exactly 50 leads to one more request, which returns fewer and ends loading.
            _lastPageLoaded = entries.Count < PAGE_SIZE;

            AppendPage(entries);

            // Runs after AppendPage has dispatched its own update. The visibility is written only
            // when it differs, to avoid extra layout passes.
            _mainThreadDispatcher.Invoke(() =>
            {
                var listHasContent = ListItems.Any();

                if (_listControl != null && _listControl.Visible != listHasContent)
                {
                    _listControl.Visible = listHasContent;
                }

                if (_emptyListLabelControl != null && _emptyListLabelControl.Visible == listHasContent)
                {
                    _emptyListLabelControl.Visible = !listHasContent;
                }
            });
        }

        /// <summary>
        /// An empty page adds nothing. The items can also come out empty when every entry maps to
        /// no view model; then no header is added either.
        /// </summary>
        private void AppendPage(IReadOnlyList<JournalEntry> journalEntriesToAppend)
        {
            if (journalEntriesToAppend == null || !journalEntriesToAppend.Any())
            {
                return;
            }

            var newItems = CreateItems(journalEntriesToAppend).ToArray();;
            if (!newItems.Any())
            {
                return;
            }

            _mainThreadDispatcher.Invoke(() =>
            {
                // When the new page starts with an entry instead of a header, it continues the
                // last group of the previous page, so the previous last entry must lose its flag
                // and draw its separator line.
                if (newItems.FirstOrDefault() is JournalEntryViewModel && (ListItems.LastOrDefault() as JournalEntryViewModel) is JournalEntryViewModel prevItemVM)
                {
                    prevItemVM.IsLastEntryInGroup = false;
                }

                ListItems.AddRange(newItems);
            });
        }

        /// <summary>
        /// Each entry either joins _lastGroup or makes the old group emit its unconsumed entries
        /// before a new group starts. The final flush emits the open group but keeps it in
        /// _lastGroup, so the next page can extend it. Example: page 1 ends with A and B of one
        /// session, shown under one header; page 2 starts with C from the same session, which joins
        /// the group and is emitted with no new header.
        /// </summary>
        private IReadOnlyList<JournalItemViewModel> CreateItems(IEnumerable<JournalEntry> entries)
        {
            var result = new List<JournalItemViewModel>();

            foreach (var entry in entries)
            {
                if (_lastGroup == null || !_lastGroup.TryAddToGroup(entry))
                {
                    result.AddRange(CreateItems(_lastGroup));
                    _lastGroup = new JournalEntryGroup(entry);
                }
            }

            result.AddRange(CreateItems(_lastGroup));
            return result;
        }

        /// <summary>
        /// Emits a group header before the first entry only on the first consume of the group.
        /// Entries whose view model is null are skipped, and if none remains the whole result,
        /// header included, is dropped.
        /// </summary>
        private IReadOnlyList<JournalItemViewModel> CreateItems(JournalEntryGroup entryGroup)
        {
            if (entryGroup == null)
            {
                return Array.Empty<JournalItemViewModel>();
            }

            var entries = entryGroup.ConsumeEntries(out var isFirstEntryInGroup);
            var hasEntryItems = false;
            var result = new List<JournalItemViewModel>();

            foreach (var entry in entries)
            {
                if (isFirstEntryInGroup)
                {
                    result.Add(CreateGroupViewModel(entry));
                    isFirstEntryInGroup = false;
                }

                var entryViewModel = CreateEntryViewModel(entry);
                if (entryViewModel != null)
                {
                    result.Add(entryViewModel);
                    hasEntryItems = true;
                }
            }

            if (!hasEntryItems)
            {
                return Array.Empty<JournalItemViewModel>();
            }

            // Marks where the group ends so the entry renderer leaves out its bottom separator.
            if (result.Last() is JournalEntryViewModel lastEntryViewModel)
            {
                lastEntryViewModel.IsLastEntryInGroup = true;
            }

            return result;
        }

        /// <summary>
        /// Collects consecutive entries that are edits from one user less than 3 seconds apart,
        /// with each field at most once. A Notes2 change whose old and new values are equal is held
        /// at its index and replaced by a later Notes2 change with differing values.
        /// </summary>
        private class JournalEntryGroup
        {
            /// <summary>
            /// Entries before this index were already handed out by ConsumeEntries and must not be
            /// emitted again.
            /// </summary>
            private int _consumedEntryCount;

            /// <summary>
            /// Index of the held Notes2 entry with equal values, or null; only the first such entry
            /// is remembered.
            /// </summary>
            private int? _notesDummyChangeIndex;

            private readonly List<JournalEntry> _entries = new List<JournalEntry>();

            /// <summary>
            /// A second change of a field already in this set starts a new group.
            /// </summary>
            private readonly HashSet<FieldName> _includedFieldNames = new HashSet<FieldName>();

            public JournalEntryGroup(JournalEntry entry)
            {
                Add(entry);
            }

            public bool TryAddToGroup(JournalEntry entry)
            {
                return Add(entry);
            }

            private bool Add(JournalEntry entry)
            {
                var isFieldChangeEntry = TryGetFieldDetails(entry, out var fieldName, out var oldValue, out var newValue);
                var isNotesDummyChangeEntry = isFieldChangeEntry && fieldName == FieldNames.Notes2;
                // Equals treats two null values as equal, so a Notes2 change from null to null
                // also counts as held.
                var isNotesSummaryChange = isNotesDummyChangeEntry && Equals(oldValue, newValue);

                // The replacing Notes2 entry skips the same-session and same-field checks.
                // Example: [X, N0, Y] with N0 held at index 1; adding N becomes [X, N0, Y, N],
                // then RemoveAt(1) gives [X, Y, N]. The new entry is appended before the removal,
                // so the stored index is still valid.
                if (isNotesDummyChangeEntry && !isNotesSummaryChange && _notesDummyChangeIndex != null)
                {
                    _entries.Add(entry);
                    _entries.RemoveAt(_notesDummyChangeIndex.Value);
                    _notesDummyChangeIndex = null;
                    return true;
                }

                // The empty check inside IsIncludedInGroup lets the constructor always add the
                // first entry.
                if (!IsIncludedInGroup(entry))
                {
                    return false;
                }

                _entries.Add(entry);

                if (isFieldChangeEntry)
                {
                    // A held Notes2 entry does not reserve its field name, so the later real
                    // Notes2 change is not sent to a new group by EntryForcesNewGroup.
                    if (!isNotesSummaryChange)
                    {
                        _includedFieldNames.Add(fieldName);
                    }

                    if (_notesDummyChangeIndex == null && isNotesSummaryChange)
                    {
                        _notesDummyChangeIndex = _entries.Count - 1;
                    }
                }

                return true;
            }

            private bool IsIncludedInGroup(JournalEntry entry)
            {
                var lastEntry = _entries.LastOrDefault();
                if (lastEntry == null)
                {
                    return true;
                }

                return EntryIsFromSameEditSession(entry, lastEntry) && !EntryForcesNewGroup(entry);
            }

            /// <summary>
            /// Compares with the last entry only, so entries at 0, 2 and 4 seconds all join one
            /// group although the first and last are 4 seconds apart. An entry without a timestamp
            /// never joins, so it always starts a new group.
            /// </summary>
            private bool EntryIsFromSameEditSession(JournalEntry entry, JournalEntry otherEntry)
            {
                return entry.UpdateUser == otherEntry.UpdateUser &&
                       otherEntry.UpdateTimestamp != null &&
                       entry.UpdateTimestamp != null &&
                       Math.Abs((entry.UpdateTimestamp.Value - otherEntry.UpdateTimestamp.Value).TotalSeconds) < 3;
            }

            private bool EntryForcesNewGroup(JournalEntry entry)
            {
                if (TryGetFieldDetails(entry, out var fieldName, out _, out _) && _includedFieldNames.Contains(fieldName))
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Only FieldChange entries with field-change details and a non-empty name count. The
            /// values are unwrapped from their Value, and a missing wrapper gives null.
            /// </summary>
            private bool TryGetFieldDetails(JournalEntry entry, out FieldName fieldName, out object oldValue, out object newValue)
            {
                if (entry.Type == JournalEntryType.FieldChange && entry.Details is JournalFieldChangeEntryDetails details && !string.IsNullOrEmpty(details.Name))
                {
                    fieldName = details.Name;
                    oldValue = details.OldValue?.Value;
                    newValue = details.NewValue?.Value;
                    return true;
                }

                fieldName = null;
                oldValue = null;
                newValue = null;
                return false;
            }

            /// <summary>
            /// The returned Skip sequence is deferred over _entries, so it must be enumerated
            /// before the group changes again; CreateItems does that at once. Clearing the held
            /// Notes2 index stops a later Notes2 entry from removing an entry that was already
            /// emitted.
            /// </summary>
            public IEnumerable<JournalEntry> ConsumeEntries(out bool returnsFirstEntryInGroup)
            {
                // True only for the first consume of a non-empty group, which is when the caller
                // adds the group header.
                returnsFirstEntryInGroup = _consumedEntryCount == 0 && _entries.Count > 0;
                var unconsumedEntries = _entries.Skip(_consumedEntryCount);
                _consumedEntryCount = _entries.Count;
                _notesDummyChangeIndex = null;
                return unconsumedEntries;
            }
        }

        /// <summary>
        /// Font sizes of the journal list: the grey group header (time, user) and the entry rows.
        /// </summary>
        private static class FontSizes
        {
            public const CrossFontSize Group = CrossFontSize.Small;

            public const CrossFontSize Field = CrossFontSize.Normal;
        }

        /// <summary>
        /// Group view models get the grey header renderer and every other item gets the entry
        /// renderer.
        /// </summary>
        private class JournalListRenderer : IListRenderer
        {
            public Color BackgroundColor
            {
                get { return Colors.FormRecordBackground; }
            }

            public double? EstimatedItemHeight
            {
                // Matches the group height and the entry height in column mode.
                get { return 40; }
            }

            public IRenderer CreateItemRenderer(BaseViewModel listItemViewModel)
            {
                return listItemViewModel is JournalGroupViewModel
                    ? (IRenderer)new JournalListGroupRenderer()
                    : (IRenderer)new JournalListEntryRenderer();
            }
        }

        /// <summary>
        /// Draws a fixed 40-high grey band across the full width with the text "Time, User".
        /// </summary>
        private class JournalListGroupRenderer : ViewRendererBase, IBindableRenderer
        {
            private const int GROUP_HEIGHT = 40;

            private const int HORIZONTAL_PADDING = 16;

            private string _user;

            private string _time;

            private static readonly CrossFont Font = CrossFont.Create(FontSizes.Group, CrossFontStyle.Regular);

            /// <summary>
            /// Same grey as the separator lines between entries.
            /// </summary>
            private static readonly CrossBrush BackgroundBrush = CrossBrush.CreateSolid(new DorvaLin.Core.Base.Resource.Color(217, 217, 217));

            public override Color BackgroundColor
            {
                get { return Colors.FormRecordBackground; }
            }

            /// <summary>
            /// The height is fixed, so the setters only trigger a redraw and never a new measure.
            /// </summary>
            public string User
            {
                get { return _user; }
                set
                {
                    _user = value;
                    InvalidateDrawing();
                }
            }

            public string Time
            {
                get { return _time; }
                set 
                {
                    _time = value;
                    InvalidateDrawing();
                }
            }

            public void CreateBindings(IRendererBindingFactory bindingFactory)
            {
                var bindingSet = bindingFactory.CreateBindingSet<JournalListGroupRenderer, JournalGroupViewModel>();
                bindingSet.Bind(renderer => renderer.User, viewModel => viewModel.User);
                bindingSet.Bind(renderer => renderer.Time, viewModel => viewModel.Time);
                bindingSet.Apply();
            }

            public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
            {
                return sizeSpec.WidthSpec.Unspecified ? CrossSize.Empty : new CrossSize(sizeSpec.WidthSpec.Dimension, GROUP_HEIGHT);
            }

            public override void Draw(ICrossCanvas canvas)
            {
                var rect = new CrossRect(CrossPoint.Origin, canvas.Size);

                canvas.DrawRectangle(rect, CrossPen.Clear, BackgroundBrush);

                var textWidth = Math.Max(0, rect.Width - (2 * HORIZONTAL_PADDING));
                var textRect = new CrossRect(HORIZONTAL_PADDING, 0, textWidth, rect.Height);

                // With both values empty the text is just ", ".
                canvas.DrawText(Time + ", " + User, textRect, Font, Colors.ListWidgetItemMainText);
            }
        }

        /// <summary>
        /// Draws a field change either as one line (title, old value, new value) when the width is
        /// at least 550 (Column), or stacked (Row), with the new value below the old one and the
        /// old value struck through.
        /// </summary>
        private class JournalListEntryRenderer : ViewRendererBase, IBindableRenderer
        {
            private enum JournalDisplayMode
            {
                Row,
                Column
            }

            private const double COLUMN_MODE_MIN_WIDTH = 550;

            /// <summary>
            /// Row-mode height, fitting two text lines of ROW_MODE_TEXT_HEIGHT that overlap by
            /// SECOND_ROW_OVERLAP: the second line ends at 36 - 6 + 36 = 66.
            /// </summary>
            private const double ROW_MODE_HEIGHT = 68;

            private const double COLUMN_MODE_HEIGHT = 40;

            private const double ROW_MODE_TEXT_HEIGHT = 36;

            private const double SECOND_ROW_OVERLAP = 6;

            private const int FIELD_WIDTH_PERCENT = 33;

            private const int FIELD_MAX_WIDTH = 200;

            private static readonly CrossFont Font = CrossFont.Create(FontSizes.Field, CrossFontStyle.Regular);

            private static readonly CrossPen SeparatorPen = CrossPen.Create(new Base.Resource.Color(217, 217, 217), 1);

            private static readonly Color GreyColor = new Base.Resource.Color(127, 127, 127);

            private static readonly CrossPen GreyLinePen = CrossPen.Create(GreyColor);

            private string _title;

            private string _oldValue;

            private string _newValue;

            private bool _isLastEntryInGroup;

            public override Color BackgroundColor
            {
                get { return Color.Transparent; }
            }

            public string Title
            {
                get { return _title; }
                set
                {
                    _title = value;
                    InvalidateDrawing();
                }
            }

            /// <summary>
            /// Old and new values change the height, because Measure uses the single-line height
            /// when either one is empty, so their setters invalidate the size and not just the
            /// drawing.
            /// </summary>
            public string OldValue
            {
                get { return _oldValue; }
                set
                {
                    _oldValue = value;
                    InvalidateSize();
                }
            }

            public string NewValue
            {
                get { return _newValue; }
                set
                {
                    _newValue = value;
                    InvalidateSize();
                }
            }

            public bool IsLastEntryInGroup
            {
                get { return _isLastEntryInGroup; }
                set
                {
                    _isLastEntryInGroup = value;
                    InvalidateDrawing();
                }
            }

            public void CreateBindings(IRendererBindingFactory bindingFactory)
            {
                var bindingSet = bindingFactory.CreateBindingSet<JournalListEntryRenderer, JournalEntryViewModel>();
                bindingSet.Bind(renderer => renderer.Title, viewModel => viewModel.Title);
                bindingSet.Bind(renderer => renderer.OldValue, viewModel => viewModel.OldValue);
                bindingSet.Bind(renderer => renderer.NewValue, viewModel => viewModel.NewValue);
                bindingSet.Bind(renderer => renderer.IsLastEntryInGroup, viewModel => viewModel.IsLastEntryInGroup);
                bindingSet.Apply();
            }

            /// <summary>
            /// Worked example: width 400 with both values set gives Row and a height of 68; width
            /// 400 with an empty old value gives 40; width 600 gives Column and 40.
            /// </summary>
            public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
            {
                if (sizeSpec.WidthSpec.Unspecified)
                {
                    return CrossSize.Empty;
                }

                var widthSpec = sizeSpec.WidthSpec.Dimension;
                var valueIsMissing = string.IsNullOrEmpty(OldValue) || string.IsNullOrEmpty(NewValue);
                var height = GetDisplayMode(widthSpec) == JournalDisplayMode.Column || valueIsMissing ? COLUMN_MODE_HEIGHT : ROW_MODE_HEIGHT;

                return new CrossSize(widthSpec, height);
            }

            /// <summary>
            /// Worked example at width 400 (Row): the available field width is 400 - 32 - 8 = 360,
            /// the title width 118.8, the values start at 142.8 with width 241.2 and end at 384. At
            /// width 600 (Column): the title width is 184.8, both value columns are 183.6 wide at x
            /// 208.8 and 400.4, and they end at 584 = 600 - 16.
            /// </summary>
            public override void Draw(ICrossCanvas canvas)
            {
                var width = canvas.Size.Width;
                var fieldWidthAvailable = Math.Max(0, width - (2 * 16) - 8);
                var fieldWidth = Math.Min(FIELD_MAX_WIDTH, fieldWidthAvailable * 0.33);

                JournalDisplayMode displayMode = GetDisplayMode(width);

                CrossRect titleRect;
                CrossRect oldValueRect;
                CrossRect newValueRect;
                if (displayMode == JournalDisplayMode.Column)
                {
                    titleRect = new CrossRect(16, 0, fieldWidth, COLUMN_MODE_HEIGHT);

                    var valuesXPos = titleRect.Right + 8;
                    var valuesWidth = (width - titleRect.Width - (2 * 16) - 16) / 2;

                    oldValueRect = new CrossRect(valuesXPos, 0, valuesWidth, COLUMN_MODE_HEIGHT);
                    valuesXPos = oldValueRect.Right + 8;
                    newValueRect = new CrossRect(valuesXPos, 0, valuesWidth, COLUMN_MODE_HEIGHT);
                }
                else
                {
                    titleRect = new CrossRect(16, 0, fieldWidth, ROW_MODE_TEXT_HEIGHT);

                    var valuesXPos = titleRect.Right + 8;
                    var valuesWidth = width - titleRect.Width - (2 * 16) - 8;

                    oldValueRect = new CrossRect(valuesXPos, 0, valuesWidth, ROW_MODE_TEXT_HEIGHT);
                    // Without an old value the new value moves up into the first line, so no empty
                    // gap appears.
                    newValueRect = String.IsNullOrEmpty(OldValue) ? oldValueRect : new CrossRect(valuesXPos, oldValueRect.Bottom - SECOND_ROW_OVERLAP, valuesWidth, ROW_MODE_TEXT_HEIGHT);
                }

                canvas.DrawText(Title, titleRect, Font, Colors.ListWidgetItemMainText);
                canvas.DrawText(OldValue, oldValueRect, Font, GreyColor);
                canvas.DrawText(NewValue, newValueRect, Font, Colors.ListWidgetItemMainText);

                if (displayMode == JournalDisplayMode.Row)
                {
                    // The strike-through starts at the left edge of the old value and is as long
                    // as its text measured on one line, just below the vertical center of the
                    // rectangle; column mode draws no such line.
                    var measuredOldValueRect = canvas.MeasureText(OldValue, Font, oldValueRect.Width, maxNumLines: 1, textIsTruncated: out _);
                    var lineStart = oldValueRect.Left;

                    var lineCenter = oldValueRect.Center;
                    lineCenter = new CrossPoint(lineStart, lineCenter.Y);

                    var lineStartPoint = lineCenter.Offset(xOffset: 0, yOffset: 1);
                    canvas.DrawLine(lineStartPoint, lineStartPoint.Offset(xOffset: measuredOldValueRect.Width, yOffset: 0), GreyLinePen);
                }

                // The separator is left out under the last entry of a group, since the next grey
                // header already divides the groups.
                if (!IsLastEntryInGroup)
                {
                    canvas.DrawLine(new CrossPoint(0, canvas.Size.Height - 1), new CrossPoint(canvas.Size.Width, canvas.Size.Height - 1), SeparatorPen);
                }
            }

            private JournalDisplayMode GetDisplayMode(double width)
            {
                return width >= COLUMN_MODE_MIN_WIDTH ? JournalDisplayMode.Column : JournalDisplayMode.Row;
            }
        }

        /// <summary>
        /// Holds the title and the old and new values as HTML-encoded text with added and removed
        /// spans, ready to post to the web pages.
        /// </summary>
        private class JournalEntryDiff
        {
            public string Title { get; }

            public string OldValue { get; }

            public string NewValue { get; }

            public JournalEntryDiff(string title, string oldValue, string newValue)
            {
                Title = title;
                OldValue = oldValue;
                NewValue = newValue;
            }
        }

        /// <summary>
        /// Stores the diff first, so that when the web page is not initialized yet,
        /// Handle_DiffViewerInitialized can send it later. The preview is shown in any case and the
        /// layouter is told to measure again.
        /// </summary>
        private async Task SetPreviewAsync(JournalEntryDiff journalEntryDiff)
        {
            _currentlySelectedDiff = journalEntryDiff;
            if (_previewInitialized)
            {
                await Invoke_SetValues(_currentlySelectedDiff.OldValue, _currentlySelectedDiff.NewValue);
            }
            _mainThreadDispatcher.Invoke(() =>
            {
                _previewControl.Visible = true;
                _container.Layouter?.OnChildVisibilityChanged();
            });
        }

        /// <summary>
        /// Drops the selection as well, so a later detail tap opens nothing and a late
        /// initialization hides the preview.
        /// </summary>
        private void ClearPreview()
        {
            _currentlySelectedDiff = null;
            _mainThreadDispatcher.Invoke(() =>
            {
                _previewControl.Visible = false;
                _container.Layouter?.OnChildVisibilityChanged();
            });
        }

        /// <summary>
        /// The web view is returned before hosting completes, so _webHostingSession and _channel
        /// stay null until HostPreviewAsync is done; the Invoke methods check _channel for that
        /// reason.
        /// </summary>
        private ICrossWebViewControl CreatePreview()
        {
            var crossWebView = _crossControlFactory.CreateWebView();
            crossWebView.Visible = false;

            HostPreviewAsync(crossWebView).Forget();

            return crossWebView;
        }

        /// <summary>
        /// The order matters: the session, then the channel bound to this page and the session,
        /// then the channel on the web view, then the mapping of the root path to the WebContent
        /// resources next to this type, and the Uri last so the page loads with everything in
        /// place. Exceptions are not caught here; the finally block only ends the progress.
        /// </summary>
        private async Task HostPreviewAsync(ICrossWebViewControl webView)
        {
            ProgressTracker?.Start();
            try
            {
                var webHostingSession = await _webHostingSessionFactory.CreateSessionAsync();
                _webHostingSession = webHostingSession;

                _channel = _webViewChannelBuilderFactory.CreateBridged(this).AttachedToHostingSession(_webHostingSession).WithProgressTracker(ProgressTracker).Build();
                webView.Channel = _channel;

                _webHostingSession.MapFolder(WebPath.Root, new ResourceFolderWebRequestHandler(GetType(), "WebContent"));

                webView.Uri = _webHostingSession.ComposeUri(WebPath.FromPathSegments("preview.html"));
            }
            finally
            {
                ProgressTracker?.Finish();
            }
        }

        /// <summary>
        /// Called by the preview page once it is ready. It sends the captions first and then either
        /// the pending diff or, without one, hides the preview.
        /// </summary>
        [HandlesWebInvocation("diffViewerInitialized")]
        public async Task Handle_DiffViewerInitialized()
        {
            _previewInitialized = true;
            
            var translations = new Dictionary<string, string>
            {
                { "OldValueCaption", Strings.DataObjectJournalOldValueCaption },
                { "NewValueCaption", Strings.DataObjectJournalNewValueCaption }
            };
            await Invoke_SetTranslations(translations);

            if (_currentlySelectedDiff != null)
            {
                await SetPreviewAsync(_currentlySelectedDiff);
            }
            else
            {
                ClearPreview();
            }
        }

        /// <summary>
        /// Posts the old and new HTML to the web page; it does nothing while the channel is not
        /// built yet.
        /// </summary>
        [InvokesWebMethod("setValues")]
        private async Task Invoke_SetValues(string oldValue, string newValue)
        {
            if (_channel != null)
            {
                await _channel.WebBridge.PostAsync(_channel.WebBridge.CollectArgs(oldValue, newValue), "Invoke_SetValues");
            }
        }

        [InvokesWebMethod("setTranslations")]
        private async Task Invoke_SetTranslations(Dictionary<string, string> translations)
        {
            if (_channel != null)
            {
                await _channel.WebBridge.PostAsync(_channel.WebBridge.CollectArgs(translations), "Invoke_SetTranslations");
            }
        }

        /// <summary>
        /// Hides the preview but keeps _currentlySelectedDiff, unlike ClearPreview.
        /// </summary>
        [HandlesWebInvocation("closePreview")]
        public void Handle_ClosePreview()
        {
            _mainThreadDispatcher.Invoke(() =>
            {
                _previewControl.Visible = false;
                _container.Layouter.OnChildVisibilityChanged();
            });
        }

        /// <summary>
        /// Walks the LCS table backwards from the ends of both token lists and prepends to the
        /// results. Matching tokens are emitted encoded, and runs of unmatched old or new tokens
        /// are buffered and wrapped as one removed or added span. Example: "red car" to "blue car"
        /// gives old "&lt;span class='removed'&gt;red &lt;/span&gt;car" and new "&lt;span
        /// class='added'&gt;blue &lt;/span&gt;car".
        /// </summary>
        private static JournalEntryDiff CreateDiff(JournalEntryViewModel entryViewModel)
        {
            var oldWords = SplitIntoWords(entryViewModel.OldValue).ToList();
            var newWords = SplitIntoWords(entryViewModel.NewValue).ToList();

            var lcsMatrix = GetLcsMatrix(oldWords, newWords);

            var oldSb = new StringBuilder();
            var newSb = new StringBuilder();
            int oldIdx = oldWords.Count;
            int newIdx = newWords.Count;

            var oldSbBuffer = new StringBuilder();
            var newSbBuffer = new StringBuilder();

            while (oldIdx > 0 || newIdx > 0)
            {
                // Two whitespace-only tokens of different lengths at the same position count as a
                // partial match. The shared length stays plain and only the excess is marked: old
                // "  " against new " " gives " " plus a removed span of one space in the old text
                // and " " in the new text.
                if (oldIdx > 0 && newIdx > 0 && oldWords[oldIdx - 1].All(x => x == ' ') && newWords[newIdx - 1].All(x => x == ' ') && oldWords[oldIdx - 1].Length != newWords[newIdx - 1].Length)
                {
                    var oldSpace = oldWords[oldIdx - 1];
                    var newSpace = newWords[newIdx - 1];

                    if (oldSpace.Length - newSpace.Length > 0)
                    {
                        var oldDifference = oldSpace.Length - newSpace.Length;

                        var oldAddition = oldSpace.Length - oldDifference;

                        var additionToOldSb = new string(' ', oldAddition) + CreateSpan(new string(' ', oldDifference), ATTRIBUTE_REMOVED);
                        oldSb.Insert(0, additionToOldSb);

                        var additionToNewSb = new string(' ', newSpace.Length);
                        newSb.Insert(0, additionToNewSb);
                    }
                    else
                    {
                        var newDifference = newSpace.Length - oldSpace.Length;

                        var newAddition = newSpace.Length - newDifference;

                        var additionToNewSb = new string(' ', newAddition) + CreateSpan(new string(' ', newDifference), ATTRIBUTE_ADDED);
                        newSb.Insert(0, additionToNewSb);

                        var additionToOldSb = new string(' ', oldSpace.Length);
                        oldSb.Insert(0, additionToOldSb);
                    }

                    oldIdx--;
                    newIdx--;

                    continue;
                }

                // A match closes the pending runs, so each removed or added span covers only a
                // contiguous change.
                if (oldIdx > 0 && newIdx > 0 && oldWords[oldIdx - 1] == newWords[newIdx - 1])
                {
                    if (oldSbBuffer.Length > 0)
                    {
                        oldSb.Insert(0, CreateSpan(oldSbBuffer.ToString(), ATTRIBUTE_REMOVED));
                        oldSbBuffer.Clear();
                    }

                    if (newSbBuffer.Length > 0)
                    {
                        newSb.Insert(0, CreateSpan(newSbBuffer.ToString(), ATTRIBUTE_ADDED));
                        newSbBuffer.Clear();
                    }

                    oldSb.Insert(0, HtmlUtils.HtmlEncode(oldWords[oldIdx - 1]));
                    newSb.Insert(0, HtmlUtils.HtmlEncode(newWords[newIdx - 1]));
                    oldIdx--;
                    newIdx--;
                    continue;
                }

                // On a tie in the table the old token is taken first; going backwards this puts a
                // removed run before the added run it sits next to.
                if (oldIdx > 0 && (newIdx == 0 || lcsMatrix[oldIdx - 1, newIdx] >= lcsMatrix[oldIdx, newIdx]))
                {
                    if (newSbBuffer.Length > 0)
                    {
                        newSb.Insert(0, CreateSpan(newSbBuffer.ToString(), ATTRIBUTE_ADDED));
                        newSbBuffer.Clear();
                    }

                    oldSbBuffer.Insert(0, oldWords[oldIdx - 1]);
                    oldIdx--;
                }
                else if (newIdx > 0 && (oldIdx == 0 || lcsMatrix[oldIdx, newIdx - 1] >= lcsMatrix[oldIdx, newIdx]))
                {
                    if (oldSbBuffer.Length > 0)
                    {
                        oldSb.Insert(0, CreateSpan(oldSbBuffer.ToString(), ATTRIBUTE_REMOVED));
                        oldSbBuffer.Clear();
                    }

                    newSbBuffer.Insert(0, newWords[newIdx - 1]);
                    newIdx--;
                }
            }

            // Runs still buffered at the start of the texts are flushed here, since no match came
            // before them.
            if (oldSbBuffer.Length > 0)
            {
                oldSb.Insert(0, CreateSpan(oldSbBuffer.ToString(), ATTRIBUTE_REMOVED));
            }

            if (newSbBuffer.Length > 0)
            {
                newSb.Insert(0, CreateSpan(newSbBuffer.ToString(), ATTRIBUTE_ADDED));
            }

            return new JournalEntryDiff(entryViewModel.Title, oldSb.ToString(), newSb.ToString());
        }

        /// <summary>
        /// Standard LCS length table: lcs[i, j] is the length of the longest common subsequence of
        /// the first i old and the first j new tokens, compared ordinally. It needs (m + 1) x (n +
        /// 1) ints, so two values of 1000 tokens each take about a million entries.
        /// </summary>
        private static int[,] GetLcsMatrix(List<string> oldWords, List<string> newWords)
        {
            var oldItems = oldWords.Count;
            var newItems = newWords.Count;

            var lcs = new int[oldItems + 1, newItems + 1];

            for (var i = 1; i <= oldItems; i++)
            {
                for (var j = 1; j <= newItems; j++)
                {
                    if (oldWords[i - 1] == newWords[j - 1])
                    {
                        lcs[i, j] = lcs[i - 1, j - 1] + 1;
                    }
                    else
                    {
                        lcs[i, j] = Math.Max(lcs[i - 1, j], lcs[i, j - 1]);
                    }
                }
            }

            return lcs;
        }

        /// <summary>
        /// The capturing group makes Regex.Split keep the delimiters as parts. A word takes the
        /// first delimiter that the next part starts with, and the rest of that part becomes its
        /// own token. Example: "a  b\nc" splits into "a", "  ", "b", "\n", "c" and yields "a ", "
        /// ", "b\n", "c". Null or empty input yields nothing.
        /// </summary>
        private static IEnumerable<string> SplitIntoWords(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                yield break;
            }

            var delimiters = new[]{" ", "\n", "\r\n"};

            var splitParts = Regex.Split(input, "( +|\\r\\n+|\\n+)").Where(part => !string.IsNullOrEmpty(part)).ToList();

            for (int i = 0; i < splitParts.Count; i++)
            {
                var nextWord = i < splitParts.Count - 1 ? splitParts[i + 1] : null;
                // The delimiters are tried in array order; a "\r\n" part does not start with " "
                // or "\n", so it is matched by the third entry.
                var matchingDelimiter = delimiters.FirstOrDefault(delimiter => nextWord?.StartsWith(delimiter, StringComparison.OrdinalIgnoreCase) ?? false);

                if (!string.IsNullOrWhiteSpace(splitParts[i]) && !string.IsNullOrEmpty(matchingDelimiter))
                {
                    yield return splitParts[i] + matchingDelimiter;

                    var unmatchedRemainder = nextWord?.Substring(matchingDelimiter.Length);
                    if (!string.IsNullOrEmpty(unmatchedRemainder))
                    {
                        yield return unmatchedRemainder;
                    }

                    // Skips the delimiter part that was just attached to the word or split off
                    // into its remainder.
                    i++;
                }
                else
                {
                    yield return splitParts[i];
                }
            }
        }

        /// <summary>
        /// The content is HTML-encoded before it is wrapped; the class comes only from the two
        /// constants of this page.
        /// </summary>
        private static string CreateSpan(string spanContent, string spanClass)
        {
            var encodedSpanContent = HtmlUtils.HtmlEncode(spanContent);
            return $"<span class='{spanClass}'>{encodedSpanContent}</span>";
        }

        /// <summary>
        /// Called from the preview page; the popup must be opened on the main thread.
        /// </summary>
        [HandlesWebInvocation("detailTapped")]
        public void Handle_DetailTapped()
        {
            _mainThreadDispatcher.Invoke(OpenDetailsPopup);
        }

        /// <summary>
        /// The popup reuses this page's hosting session, so detail.html is served from the same
        /// WebContent mapping. The session is disposed only in this page's OnUnload; the popup
        /// disposes only its own channel.
        /// </summary>
        private void OpenDetailsPopup()
        {
            if (_currentlySelectedDiff == null)
            {
                return;
            }

            var journalDetailsPage = new JournalDetailsPage(_crossControlFactory, _webViewChannelBuilderFactory, _webHostingSession, _currentlySelectedDiff);
            var popupViewModel = _popupViewModelFactory.CreateFromPage(journalDetailsPage, PopupStyle.Overlay);

            _windowManager.ShowPopup(popupViewModel);
        }
        
        /// <summary>
        /// Shows one fixed diff in detail.html, with the same captions and values handshake as the
        /// preview but without an initialized flag, because its diff never changes.
        /// </summary>
        private class JournalDetailsPage : CrossPage, ICrossPageWithControlContent
        {
            private readonly ICrossControlFactory _crossControlFactory;

            private readonly IWebViewChannelBuilderFactory _webViewChannelBuilderFactory;

            private readonly IWebHostingSession _webHostingSession;

            private readonly JournalEntryDiff _diffToDisplay;

            private ICrossHeaderControl _header;

            private ICrossWebViewControl _detailControl;

            private IBridgedWebViewChannel _channel;

            public JournalDetailsPage(ICrossControlFactory crossControlFactory, IWebViewChannelBuilderFactory webViewChannelBuilderFactory, IWebHostingSession webHostingSession, JournalEntryDiff diffToDisplay)
            {
                _crossControlFactory = crossControlFactory;
                _webViewChannelBuilderFactory = webViewChannelBuilderFactory;
                _webHostingSession = webHostingSession;
                _diffToDisplay = diffToDisplay;
            }
        
            /// <summary>
            /// The channel is built and assigned before the Uri is set, so the page can reach this
            /// object as soon as it loads.
            /// </summary>
            public IEnumerable<CrossPageElement> CreateContent()
            {
                _header = _crossControlFactory.CreateHeader();
                // Falls back to an empty title when no diff was given.
                _header.Title = _diffToDisplay?.Title ?? string.Empty;
                _header.LeftActions = new ICrossHeaderActionItem[] { new StandardHeaderTextActionItem(Strings.DataObjectJournalDiffDetailFormBackButtonLabel, RequestClose) };

                _channel = _webViewChannelBuilderFactory.CreateBridged(this)
                    .AttachedToHostingSession(_webHostingSession)
                    .WithProgressTracker(ProgressTracker).Build();

                _detailControl = _crossControlFactory.CreateWebView();
                _detailControl.Visible = true;
                _detailControl.Channel = _channel;

                _detailControl.Uri = _webHostingSession.ComposeUri(WebPath.FromPathSegments("detail.html"));
            
                yield return new CrossPageElement(_header, CrossPageElementSizing.Wrap);
                yield return new CrossPageElement(_detailControl, CrossPageElementSizing.Fill);
            }

            protected override void OnProgressBarChanged()
            {
                if (_header != null)
                {
                    _header.ProgressBar = ProgressBar;
                }
                base.OnProgressBarChanged();
            }

            /// <summary>
            /// Called by detail.html once it is ready; the captions are sent before the values.
            /// </summary>
            [HandlesWebInvocation("diffViewerInitialized")]
            public async Task Handle_DiffViewerInitialized()
            {
                var translations = new Dictionary<string, string>
                {
                    { "OldValueCaption", Strings.DataObjectJournalOldValueCaption },
                    { "NewValueCaption", Strings.DataObjectJournalNewValueCaption }
                };
                await Invoke_SetTranslations(translations);

                if (_diffToDisplay != null)
                {
                    await Invoke_SetValues(_diffToDisplay.OldValue, _diffToDisplay.NewValue);
                }
            }
            
            [InvokesWebMethod("setTranslations")]
            private async Task Invoke_SetTranslations(Dictionary<string, string> translations)
            {
                if (_channel != null)
                {
                    await _channel.WebBridge.PostAsync(_channel.WebBridge.CollectArgs(translations), "Invoke_SetTranslations");
                }
            }
            
            [InvokesWebMethod("setValues")]
            private async Task Invoke_SetValues(string oldValue, string newValue)
            {
                if (_channel != null)
                {
                    await _channel.WebBridge.PostAsync(_channel.WebBridge.CollectArgs(oldValue, newValue), "Invoke_SetValues");
                }
            }
            
            /// <summary>
            /// Disposes only the popup's own channel; the shared hosting session stays open for the
            /// journal page.
            /// </summary>
            public override void OnUnload()
            {
                _header = null;
                _channel?.Dispose();
                _channel = null;
                _detailControl = null;

                base.OnUnload();
            }
        }

        /// <summary>
        /// The hosting session is disposed here, so popups opened from this page depend on it
        /// staying alive. The scroll handler is unsubscribed before it is released, so boundary
        /// events no longer start loads. A load already running may still finish, and its
        /// dispatched updates check _listControl for null.
        /// </summary>
        public override void OnUnload()
        {
            _webHostingSession?.Dispose();
            _channel?.Dispose();
            _channel = null;

            _header = null;
            _listControl = null;
            _previewControl = null;
            _container = null;
            
            if (_scrollHandler != null)
            {
                _scrollHandler.BoundaryReached -= OnListScrollBoundaryReached;
            }

            _scrollHandler = null;

            base.OnUnload();
        }

        /// <summary>
        /// Shared base, so one observable list can hold both group headers and entries.
        /// </summary>
        internal abstract class JournalItemViewModel : BaseViewModel
        {
        }

        /// <summary>
        /// Carries the user and the time, already formatted, for the group header renderer.
        /// </summary>
        internal sealed class JournalGroupViewModel : JournalItemViewModel
        {
            public string User { get; }

            public string Time { get; }

            public JournalGroupViewModel(string user, string time)
            {
                User = user;
                Time = time;
            }
        }

        internal sealed class JournalEntryViewModel : JournalItemViewModel
        {
            public string Title { get; }

            public string OldValue { get; }

            public string NewValue { get; }

            public bool CanPreview { get; }

            /// <summary>
            /// Settable, because AppendPage clears it when the next page continues the same group;
            /// the entry renderer binds to it.
            /// </summary>
            public bool IsLastEntryInGroup { get; set; }

            public JournalEntryViewModel(string title, string oldValue, string newValue, bool previewSupported = true)
            {
                Title = title;
                OldValue = oldValue;
                NewValue = newValue;
                // Example: delete and restore entries have empty old and new values, so they get
                // no preview; tag entries pass false explicitly.
                CanPreview = previewSupported && (!string.IsNullOrEmpty(OldValue) || !string.IsNullOrEmpty(NewValue));
            }
        }

        /// <summary>
        /// Built from the first entry of a group. A null user becomes empty, and the time is
        /// formatted only when a timestamp is present.
        /// </summary>
        private JournalGroupViewModel CreateGroupViewModel(JournalEntry journalEntry)
        {
            var user = journalEntry.UpdateUser ?? string.Empty;

            var timestampOrNull = journalEntry.UpdateTimestamp;
            var timestamp = string.Empty;
            if (timestampOrNull != null)
            {
                timestamp = _dateFormatter.FormatDateTime(timestampOrNull, DateTimeFormatOption.Complete, DateTimeFormatLength.Short);
            }

            return new JournalGroupViewModel(user, timestamp);
        }

        /// <summary>
        /// Returns null for other entry types, for details of the wrong kind, for field changes
        /// without a name and for tags without a value. CreateItems skips these entries.
        /// </summary>
        private JournalEntryViewModel CreateEntryViewModel(JournalEntry journalEntry)
        {
            switch (journalEntry.Type)
            {
                case JournalEntryType.Delete:
                    return new JournalEntryViewModel(Strings.DataObjectJournalActionDataObjectDeleted, string.Empty, string.Empty);

                case JournalEntryType.Restore:
                    return new JournalEntryViewModel(Strings.DataObjectJournalActionDataObjectRestored, string.Empty, string.Empty);

                case JournalEntryType.Summary when journalEntry.Details is JournalSummaryEntryDetails summaryEntryDetails:
                    return new JournalEntryViewModel(summaryEntryDetails.Title, summaryEntryDetails.OldValue, summaryEntryDetails.NewValue);

                case JournalEntryType.FieldChange when journalEntry.Details is JournalFieldChangeEntryDetails fieldChangeEntryDetails:

                    var fieldName = fieldChangeEntryDetails.Name;
                    if (string.IsNullOrEmpty(fieldName))
                    {
                        return null;
                    }

                    // A field missing from the definition, or a missing definition, is formatted
                    // with a null field definition.
                    if (_objectTypeDefinition == null || !_objectTypeDefinition.Fields.TryGetValue(fieldName, out var fieldDefinition))
                    {
                        fieldDefinition = null;
                    }

                    var formattedOldValue = _valueFormatterService.Format(
                        journalFieldValue: fieldChangeEntryDetails.OldValue,
                        fieldDefinition: fieldDefinition,
                        objectType: _objectTypeDefinition?.ObjectType);

                    var formattedNewValue = _valueFormatterService.Format(
                        journalFieldValue: fieldChangeEntryDetails.NewValue,
                        fieldDefinition: fieldDefinition,
                        objectType: _objectTypeDefinition?.ObjectType);

                    // The row title uses the display name, while grouping and lookups use Name.
                    return new JournalEntryViewModel(fieldChangeEntryDetails.DisplayName, formattedOldValue, formattedNewValue);

                case JournalEntryType.TagUnassigned when journalEntry.Details is JournalTagEntryDetails tagDetails:
                {
                    var tagValue = tagDetails.Tag?.Value;
                    if (string.IsNullOrEmpty(tagValue))
                    {
                        return null;
                    }

                    // An unassigned tag shows its value as the old value and an assigned tag shows
                    // it as the new value; both cases turn the preview off.
                    return new JournalEntryViewModel("SmartTag", tagValue, string.Empty, false);
                }

                case JournalEntryType.TagAssigned when journalEntry.Details is JournalTagEntryDetails tagDetails:
                {
                    var tagValue = tagDetails.Tag?.Value;
                    if (string.IsNullOrEmpty(tagValue))
                    {
                        return null;
                    }

                    return new JournalEntryViewModel("SmartTag", string.Empty, tagValue, false);
                }

                default:
                    return null;
            }
        }
    }
}
