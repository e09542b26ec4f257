/*
 * Runs a paged, debounced search through the abstract Search method and shows the results as a
 * list of item view models. Setting SearchTerm either clears everything or schedules
 * ExecuteExplicitSearch through the delayed executor, which restarts at page one and replaces
 * Items. When the paging scroll handler reports that a boundary was reached, the next page is
 * appended while PageIndexToLoad does not exceed MaxPageCount. One CancellationTokenSource is
 * shared by all searches. A new search, a clear or an unload cancels it, so late results from an
 * older search are dropped. Initialize must run before ScrollHandler exists, and OnUnload detaches
 * the event handlers and cancels any pending search.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.RadialMenu;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.List.Scrolling;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch
{
    public abstract class SmartSearchViewModelBase<TWidgetDefinition> : WidgetViewModel<TWidgetDefinition>,
        ISmartSearchViewModelBase where TWidgetDefinition : IBaseWidgetDefinition
    {
        /// <summary>
        /// Delay in milliseconds given to the delayed executor that runs ExecuteExplicitSearch
        /// after the search term is set.
        /// </summary>
        private const int DELAY_SEARCH_MSECS = 500;
        /// <summary>
        /// Passed to PagingScrollHandler together with a live count of Items. The handler uses both
        /// to decide when to raise BoundaryReached.
        /// </summary>
        private const int PAGING_ITEMS_THRESHOLD = 10;
        protected const int PAGE_SIZE = 50;

        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IImageProviders _imageProviders;
        private readonly IFavorizingHandler _favorizingHandler;
        protected readonly ISmartSearcher SmartSearcher;
        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;
        protected readonly IWindowManager WindowManager;
        private readonly SmartSearchCaptionFieldHandler _captionFieldHandler;
        private readonly SmartSearchDescriptionFieldHandler _descriptionFieldHandler;
        private readonly SmartSearchIconFieldHandler _iconFieldHandler;
        private readonly IDelayedExecutor _delayedExecutor;

        /// <summary>
        /// Set while LoadNextPageAsync is running so that repeated boundary events start only one
        /// page load. It is reset in a finally block, so a failed load does not block later pages.
        /// </summary>
        private bool _loadingInProgress;
        /// <summary>
        /// Replaced for every search. CancelToken cancels the current instance before a new search
        /// starts, on ClearSearch and on OnUnload.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private PagingScrollHandler _pagingScrollHandler;
        private PreselectItemScrollHandler _preselectItemScrollHandler;
        private string _searchTerm;
        private bool _messageVisible;
        private string _message;
        /// <summary>
        /// Next page number to request. It is reset to 1 by an explicit search and incremented
        /// after each page that is not stale. For example, after page 1 of a 3-page result it is 2,
        /// and after page 3 it is 4, which stops paging.
        /// </summary>
        protected int PageIndexToLoad { get; private set; } = 1;
        /// <summary>
        /// Taken from NumPages of the latest accepted result, and compared with PageIndexToLoad
        /// before a further page is loaded.
        /// </summary>
        private int MaxPageCount { get; set; } = 1;

        public IScrollHandler ScrollHandler { get; private set; }

        public string SearchTerm
        {
            get { return _searchTerm; }
            // An empty or null value clears the search at once. ClearSearch leaves the field as
            // string.Empty, so the change notification reports an empty string rather than null.
            set
            {
                _searchTerm = value;
                if (String.IsNullOrEmpty(_searchTerm))
                {
                    ClearSearch();
                }
                else
                {
                    // Hands the search to the delayed executor instead of searching directly, so
                    // typing does not start a request for each change.
                    _delayedExecutor.ExecuteDelayed();
                }
                OnPropertyChanged(nameof(SearchTerm));
            }
        }

        private readonly SummaryConfiguration _summaryConfiguration =
            SummaryConfiguration.CreateHardcoded(FieldNames.DefaultCaption, FieldNames.DefaultDescription,
                FieldNames.DefaultIcon);

        /// <summary>
        /// Removes highlight tags from result text regardless of case, so "Foo
        /// &lt;EM&gt;bar&lt;/EM&gt;" becomes "Foo bar".
        /// </summary>
        private readonly Regex _stripEmphasisRegex = new Regex("<em>|</em>",
            RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

        private readonly string _noInternetConnectionErrorMessage = Base.Resource.Strings.Strings.ErrorMessageSearchRequiresInternetConnection;

        private ObservableCollection<MassDataListItemViewModel> _items = new ObservableCollection<MassDataListItemViewModel>();

        public ObservableCollection<MassDataListItemViewModel> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        public bool MessageVisible
        {
            get { return _messageVisible; }
            set
            {
                _messageVisible = value;
                OnPropertyChanged(nameof(MessageVisible));
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged(nameof(Message));
                // Visibility follows the text, so assigning string.Empty hides the message. A null
                // value would fail here, so callers always assign a string.
                MessageVisible = _message.Length > 0;
            }
        }

        public string SearchPlaceHolderText
        {
            get { return Base.Resource.Strings.Strings.TableSearchButtonCaption; }
        }

        protected SmartSearchViewModelBase(IMainThreadDispatcher mainThreadDispatcher, ICoreDataObjectFactory coreDataObjectFactory,
            SmartSearchCaptionFieldHandler captionFieldHandler, SmartSearchDescriptionFieldHandler descriptionFieldHandler,
            SmartSearchIconFieldHandler iconFieldHandler, IDelayedExecutorFactory delayedExecutorFactory,
            IDeviceInfoProvider deviceInfoProvider, IImageProviders imageProviders, IFavorizingHandler favorizingHandler, 
            ISmartSearcher smartSearcher, IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _coreDataObjectFactory = coreDataObjectFactory;
            _captionFieldHandler = captionFieldHandler;
            _descriptionFieldHandler = descriptionFieldHandler;
            _iconFieldHandler = iconFieldHandler;
            _deviceInfoProvider = deviceInfoProvider;
            _imageProviders = imageProviders;
            _favorizingHandler = favorizingHandler;
            SmartSearcher = smartSearcher;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
            WindowManager = windowManager;
            // The initial message depends on whether the device reports a network connection.
            SetDefaultMessage();

            // The executor calls ExecuteExplicitSearch once DELAY_SEARCH_MSECS has passed.
            _delayedExecutor = delayedExecutorFactory.CreateDelayedExecutor(ExecuteExplicitSearch, DELAY_SEARCH_MSECS);
            // Unsubscribed in OnUnload. Otherwise the favorizing handler would keep this view
            // model alive.
            _favorizingHandler.DataObjectFavoriteChanged += OnItemFavorizationChanged;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Reads Items.Count through a lambda so that the handler sees the current collection
            // even after Items has been replaced.
            _pagingScrollHandler = new PagingScrollHandler(PAGING_ITEMS_THRESHOLD, () => Items.Count);
            _pagingScrollHandler.BoundaryReached += OnPageBoundaryReached;
            _preselectItemScrollHandler = new PreselectItemScrollHandler(() => Items);
            // Told right away that initial loading is done. Selection restore then does not wait
            // for the first search.
            _preselectItemScrollHandler.OnInitialLoadingDone();

            var restoreScrollHandler = new RestorePositionScrollHandler(() => ViewState);
            // Paging, preselection and position restore are exposed as one handler for the view.
            // OnUnload disposes it.
            ScrollHandler = new CombiningScrollHandler(_pagingScrollHandler, _preselectItemScrollHandler, restoreScrollHandler);
        }

        private void OnItemFavorizationChanged(FavoriteStateChangedEventArgs<ICoreDataObject> favoriteChangeEvent)
        {
            // Refreshes the overlays only when the changed object is one of the listed items.
            // Items without an object are skipped.
            if (Items.Any(item => item.Object != null && item.Object.IsEquivalentTo(favoriteChangeEvent.Object)))
            {
                _favorizingHandler.UpdateListItemOverlays(Items);
            }
        }

        public ICommand ExecuteSearchCommand
        {
            // Each read creates a new command that starts the search immediately, without the
            // debounce delay.
            get { return new SimpleCommand(ExecuteExplicitSearch); }
        }

        private void ExecuteExplicitSearch()
        {
            // Starts again from page one because ReplaceSearchResult discards any earlier pages.
            PageIndexToLoad = 1;
            ExecuteSearch(ReplaceSearchResult).Forget();
        }

        private async Task ExecuteExplicitSearch(CancellationToken cancellationToken)
        {
            // Does the same as the overload above but returns the task, so a caller can await the
            // search to its end.
            PageIndexToLoad = 1;
            await ExecuteSearch(ReplaceSearchResult);
        }

        private async Task ExecuteSearch(Action<SmartSearchResult> onResultLoaded)
        {
            // A search with no term only clears the list and message, and it also cancels any
            // search still running.
            if (String.IsNullOrEmpty(_searchTerm))
            {
                ClearSearch();
                return;
            }

            // Cancels the previous search first, so its result, if it arrives later, fails the
            // check below and is ignored.
            CancelToken();
            _cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = _cancellationTokenSource.Token;
            try
            {
                await ExecuteWithProgressAsync(async () =>
                {
                    // The token is taken when this search starts, so a newer search or a clear
                    // started meanwhile marks this result as stale.
                    var searchResult = await LoadPage(cancellationToken);
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }
                    // The page count and page index change only for results that are not stale.
                    // Cancelled searches therefore leave paging as it was.
                    MaxPageCount = searchResult.NumPages;
                    PageIndexToLoad++;
                    onResultLoaded(searchResult);
                });
            }
            catch (ArgumentException)
            {
            }
            catch (NoConnectionException)
            {
                // An offline failure shows the connection message. Exceptions other than the two
                // caught here reach the caller.
                Message = _noInternetConnectionErrorMessage;
            }
        }

        protected abstract Task<SmartSearchResult> Search(CancellationToken cancellationToken);

        private async Task<SmartSearchResult> LoadPage(CancellationToken cancellationToken)
        {
            return await Search(cancellationToken);
        }

        private void ReplaceSearchResult(SmartSearchResult searchResult)
        {
            // Item view models are created and Items is changed inside a dispatcher call to the
            // main thread.
            _mainThreadDispatcher.Invoke(() =>
            {
                // Old items get OnUnload before the collection is replaced.
                UnloadItems();

                //If result is empty create an result message
                if (searchResult.NumHits == 0)
                {
                    // With zero hits a message built from the term is shown, and Items becomes an
                    // empty collection rather than staying null.
                    Message = SearchUtils.CreateNoSearchResultMessage(_searchTerm);
                    Items = new ObservableCollection<MassDataListItemViewModel>();
                    return;
                }
                SetDefaultMessage();
                Items = CreateListItems(searchResult.Results.Objects);
            });
        }

        private ObservableCollection<MassDataListItemViewModel> CreateListItems(IEnumerable<IDataObject> dataObjects)
        {
            var itemViewModels = dataObjects.Select(CreateListItem).ToList();
            // Favorite overlays are applied before the items are wrapped, so new items show their
            // state at once.
            _favorizingHandler.UpdateListItemOverlays(itemViewModels);
            return new ObservableCollection<MassDataListItemViewModel>(itemViewModels);
        }

        private MassDataListItemViewModel CreateListItem(IDataObject dataObject)
        {
            // Highlight tags are removed from the raw data object before the core data object is
            // built from it.
            StripEmphasisFromFieldValue(dataObject, FieldNames.SmartSearch.Caption);
            StripEmphasisFromFieldValue(dataObject, FieldNames.SmartSearch.DetailInfo);
            var coreDataObject = _coreDataObjectFactory.CreatePartial(dataObject);
            // Caption, description and icon come from the hardcoded summary fields, each answered
            // by its own smart search field handler.
            coreDataObject.SetCustomFieldHandler(_summaryConfiguration.Caption.FieldName,
                DorvaLin.Core.DSL.Model.Data.FieldType.String,
                _captionFieldHandler);
            coreDataObject.SetCustomFieldHandler(_summaryConfiguration.Description.FieldName,
                DorvaLin.Core.DSL.Model.Data.FieldType.String,
                _descriptionFieldHandler);
            coreDataObject.SetCustomFieldHandler(_summaryConfiguration.Icon.FieldName,
                DorvaLin.Core.DSL.Model.Data.FieldType.String,
                _iconFieldHandler);
            //If there is a PopupStyle set then this is a form and no detail view, so we have to set overrideShowDetailIcon to false 
            return new MassDataListItemViewModel(coreDataObject, _summaryConfiguration, _imageProviders, OwnerForm?.PopupStyle == null);
        }

        /// <summary>
        /// Rewrites the field only if it exists and holds a string. A missing field or a value of
        /// any other type is left untouched.
        /// </summary>
        private void StripEmphasisFromFieldValue(IDataObject dataObject, FieldName fieldName)
        {
            object fieldValue;
            if (dataObject.TryGetField(fieldName, out fieldValue))
            {
                var stringValue = fieldValue as string;
                if (stringValue != null)
                {
                    dataObject.SetField(fieldName, _stripEmphasisRegex.Replace(stringValue, string.Empty));
                }
            }
        }

        private void OnPageBoundaryReached(object sender, EventArgs eventArgs)
        {
            // The load runs without being awaited. Overlapping calls are filtered inside
            // LoadNextPageAsync.
            LoadNextPageAsync().Forget();
        }

        private async Task LoadNextPageAsync()
        {
            if (_loadingInProgress)
            {
                return;
            }
            _loadingInProgress = true;
            try
            {
                // For example, with MaxPageCount 3 and PageIndexToLoad 4 no request is made.
                if (PageIndexToLoad <= MaxPageCount)
                {
                    await ExecuteSearch(AppendSearchResult);
                }
            }
            finally
            {
                _loadingInProgress = false;
            }
        }

        private void AppendSearchResult(SmartSearchResult searchResult)
        {
            _mainThreadDispatcher.Invoke(() =>
            {
                // An empty page leaves the current list and message as they are.
                if (searchResult.NumHits == 0)
                {
                    return;
                }
                SetDefaultMessage();
                // New items are added to the existing collection, and Items is then announced as
                // changed.
                Items.AddRange(CreateListItems(searchResult.Results.Objects));
                OnPropertyChanged(nameof(Items));
            });
        }

        public ICommand ClearSearchCommand
        {
            get { return new SimpleCommand(ClearSearchAndRaiseSearchTermChange); }
        }

        private void ClearSearchAndRaiseSearchTermChange()
        {
            ClearSearch();
            // ClearSearch writes the field directly, so the change is raised here to make the
            // bound view empty its text.
            OnPropertyChanged(nameof(SearchTerm));
        }

        /// <summary>
        /// Cancels any pending search first, so its result cannot fill the list again after the
        /// clear.
        /// </summary>
        protected virtual void ClearSearch()
        {
            CancelToken();
            _searchTerm = string.Empty;
            UnloadItems();
            // Items are unloaded before the collection is emptied, because the unload loop goes
            // over the current contents.
            Items.Clear();
            SetDefaultMessage();
        }

        private void CancelToken()
        {
            _cancellationTokenSource?.Cancel();
        }

        private void UnloadItems()
        {
            // Items can be set to null through its public setter, so this case is skipped here.
            if (_items == null)
            {
                return;
            }
            foreach (var item in _items)
            {
                item.OnUnload();
            }
        }

        public IAsyncCommand ItemSelectedCommand
        {
            get
            {
                return new AsyncCommand<MassDataListItemViewModel>(async itemViewModel =>
                {
                    await DataObjectSelected(itemViewModel);
                });
            }
        }
        

        private async Task DataObjectSelected(MassDataListItemViewModel listItem)
        {
            // Stores the selected item so that the preselect handler can bring it back later.
            // Nothing is stored if Initialize has not run.
            _preselectItemScrollHandler?.SetSelectedItem(listItem);
            await OnDataObjectSelectedAsync(listItem);
        }

        protected abstract Task OnDataObjectSelectedAsync(MassDataListItemViewModel item);

        public IAsyncCommand OpenRadialMenuCommand
        {
            get { return new AsyncCommand<OpenRadialMenuForItemParameter>(OpenRadialMenuAsync); }
        }

        private async Task OpenRadialMenuAsync(OpenRadialMenuForItemParameter parameter)
        {
            MassDataListItemViewModel itemViewModel;
            // Does nothing if the parameter is null or does not give an item.
            if (parameter != null && parameter.TryGetItem(out itemViewModel))
            {
                await _radialMenuViewModelFactory.ShowForMassDataListItemAsync(WindowManager, OwnerForm, this, itemViewModel, parameter);
            }
        }

        private void SetDefaultMessage()
        {
            // An empty message hides the message area. Without a connection the offline text is
            // shown instead.
            Message = _deviceInfoProvider.NetworkConnectionAvailable ? string.Empty : _noInternetConnectionErrorMessage;
        }

        public override void OnUnload()
        {
            if (_pagingScrollHandler != null)
            {
                // Detaches the boundary event before the handlers are disposed, so no page load
                // starts during teardown.
                _pagingScrollHandler.BoundaryReached -= OnPageBoundaryReached;
            }
            ScrollHandler?.Dispose();
            UnloadItems();
            // Cancels any running search, so a late result is ignored rather than filling unloaded
            // items.
            CancelToken();
            _favorizingHandler.DataObjectFavoriteChanged -= OnItemFavorizationChanged;
            base.OnUnload();
        }

        public override void ResetAfterClosingKeptForm()
        {
            // Forgets the remembered selection when a form that was kept open is reset after
            // closing.
            _preselectItemScrollHandler?.ClearSelectedItem();
        }
    }
}
