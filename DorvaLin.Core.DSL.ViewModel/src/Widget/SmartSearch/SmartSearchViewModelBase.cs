/*
 * Base view model for a search box that runs a subclass-defined query and shows the hits as a
 * paged list with favorite flags. Setting a non-empty SearchTerm schedules a search through a
 * delayed executor, an empty one clears everything, and ExecuteSearchCommand searches at once.
 * Each search cancels the previous token and runs under the owner form's progress indicator. It
 * then replaces the list for page 1 or appends the next page, always on the main thread. Selecting
 * a hit loads its record and navigates to it. OnUnload cancels the running search and detaches
 * from favorite changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;
using LorleRix.Backend.Interface.Http.Exception;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.RadialMenu;
using DorvaLin.Core.DSL.ViewModel.Service.ImageLoading;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Storage.Common;

namespace DorvaLin.Core.DSL.ViewModel.Widget.SmartSearch
{
	public abstract class SmartSearchViewModelBase<TWidgetDefinition> : WidgetViewModel<TWidgetDefinition>,
		ISmartSearchViewModelBase
		where TWidgetDefinition : IBaseWidgetDefinition
	{
		/// <summary>
		/// Delay in milliseconds that the delayed executor, created in the constructor, uses before
		/// calling ExecuteExplicitSearch after SearchTerm is set.
		/// </summary>
		private const int DELAY_SEARCH_MSECS = 500;
		protected const int PAGE_SIZE = 50;

		private readonly IMainThreadDispatcher _mainThreadDispatcher;
		private readonly ICoreDataObjectFactory _coreDataObjectFactory;
		private readonly IDeviceInfoProvider _deviceInfoProvider;
		private readonly IImageLoaderProvider _imageLoaderProvider;
		private readonly IDataObjectRepository _dataObjectRepository;
		private readonly ListItemIsFavoriteUpdater _listItemIsFavoriteUpdater;
		private readonly IFavorizingHandler _favorizingHandler;
		protected readonly ISmartSearcher SmartSearcher;
		private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;
		protected readonly IWindowManager WindowManager;

		private readonly SmartSearchCaptionFieldHandler _captionFieldHandler;
		private readonly SmartSearchDescriptionFieldHandler _descriptionFieldHandler;
		private readonly SmartSearchIconFieldHandler _iconFieldHandler;
		private readonly IDelayedExecutor _delayedExecutor;

		/// <summary>
		/// One summary shared by every list item maps the default caption, description and icon
		/// field names. CreateListItem installs the smart search field handlers under these names.
		/// </summary>
		private readonly ListSummary _listSummary = new ListSummary
		{
			Caption = FieldNames.DefaultCaption,
			Description = FieldNames.DefaultDescription,
			Icon = FieldNames.DefaultIcon
		};

		/// <summary>
		/// A new source is created for each search. Cancelling it is how a newer search,
		/// ClearSearch and OnUnload stop an outstanding one.
		/// </summary>
		private CancellationTokenSource _cancellationTokenSource;

		private string _searchTerm;
		private bool _messageVisible;
		private string _message;
		private MassDataListItemViewModel _selectedItem;
		private readonly string _noInternetConnectionErrorMessage = Strings.ErrorMessageFeatureRequiresInternetConnection;
		private bool _loadingInProgress;
		/// <summary>
		/// The next page to fetch, counted from 1. An explicit search resets it to 1, and it goes
		/// up by one after each successful load. It is protected so Search implementations can read
		/// it.
		/// </summary>
		protected int PageIndexToLoad { get; private set; } = 1;
		/// <summary>
		/// The page count from the last result, which ends paging in LoadNextPageAsync. Example:
		/// NumPages 3 after page 1 leaves PageIndexToLoad at 2. Pages 2 and 3 then load, and 4 &gt;
		/// 3 stops further requests.
		/// </summary>
		private int MaxPageCount { get; set; } = 1;

		protected SmartSearchViewModelBase(
			IMainThreadDispatcher mainThreadDispatcher,
			ICoreDataObjectFactory coreDataObjectFactory,
			SmartSearchCaptionFieldHandler captionFieldHandler,
			SmartSearchDescriptionFieldHandler descriptionFieldHandler,
			SmartSearchIconFieldHandler iconFieldHandler,
			IDelayedExecutorFactory delayedExecutorFactory,
			IDataObjectRepository dataObjectRepository,
			IDeviceInfoProvider deviceInfoProvider,
			IImageLoaderProvider imageLoaderProvider,
			IFavorizingHandler favorizingHandler,
			MassDataListItemIsFavoriteUpdater listListItemIsFavoriteUpdater,
			ISmartSearcher smartSearcher,
			IRadialMenuViewModelFactory radialMenuViewModelFactory,
			IWindowManager windowManager)
		{
			_mainThreadDispatcher = mainThreadDispatcher;
			_coreDataObjectFactory = coreDataObjectFactory;
			_captionFieldHandler = captionFieldHandler;
			_descriptionFieldHandler = descriptionFieldHandler;
			_iconFieldHandler = iconFieldHandler;
			_deviceInfoProvider = deviceInfoProvider;
			_imageLoaderProvider = imageLoaderProvider;
			_favorizingHandler = favorizingHandler;
			_dataObjectRepository = dataObjectRepository;
			_listItemIsFavoriteUpdater = listListItemIsFavoriteUpdater;
			SmartSearcher = smartSearcher;
			_radialMenuViewModelFactory = radialMenuViewModelFactory;
			WindowManager = windowManager;
			// Called before any search so the view starts with the offline notice when there is no
			// network.
			SetDefaultMessage();
			_delayedExecutor = delayedExecutorFactory.CreateDelayedExecutor(ExecuteExplicitSearch, DELAY_SEARCH_MSECS);
			// Detached only in OnUnload, so an instance that is never unloaded stays subscribed to
			// the handler.
			_favorizingHandler.FavoriteStateChanged += OnItemFavorizationChanged;
		}

		protected abstract Task<SmartSearchResult> Search(CancellationToken cancellationToken);

		private void OnItemFavorizationChanged(FavoriteStateChangedEventArgs favoriteChangeEvent)
		{
			// Runs without being awaited. The updater changes flags only if the changed object
			// appears in the current Items.
			_listItemIsFavoriteUpdater.UpdateListFavoriteFlagsIfContainsItem(Items, favoriteChangeEvent.FavorizableObject).Forget();
		}

		public string SearchTerm
		{
			get { return _searchTerm; }
			set
			{
				_searchTerm = value;
				// An empty term clears at once without waiting. Any other value schedules the
				// delayed search, which reads _searchTerm when it runs rather than the value set
				// here.
				if (string.IsNullOrEmpty(_searchTerm))
				{
					ClearSearch();
				}
				else
				{
					_delayedExecutor.ExecuteDelayed();
				}
				OnPropertyChanged(nameof(SearchTerm));
			}
		}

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
				// Visibility follows the text, so Message must not be null. An empty string hides
				// it.
				MessageVisible = _message.Length > 0;
			}
		}

		public MassDataListItemViewModel SelectedItem
		{
			get { return _selectedItem; }
			private set
			{
				_selectedItem = value;
				OnPropertyChanged(nameof(SelectedItem));
			}
		}

		public ICommand ExecuteSearchCommand
		{
			get
			{
				return new SimpleCommand(ExecuteExplicitSearch);
			}
		}

		private void ExecuteExplicitSearch()
		{
			// Resetting to page 1 makes the search fetch the first page, and ReplaceSearchResult
			// discards the old list.
			PageIndexToLoad = 1;
			ExecuteSearch(ReplaceSearchResult).Forget();
		}

		/// <summary>
		/// This overload takes a CancellationToken and awaits the search. The search itself is
		/// cancelled through _cancellationTokenSource, not through this parameter.
		/// </summary>
		private async Task ExecuteExplicitSearch(CancellationToken cancellationToken)
		{
			PageIndexToLoad = 1;
			await ExecuteSearch(ReplaceSearchResult);
		}

		private async Task ExecuteSearch(Action<SmartSearchResult> onResultLoaded)
		{
			// Paging and the delayed executor can arrive after the term was emptied, so this check
			// returns early and shows the cleared state.
			if (string.IsNullOrEmpty(_searchTerm))
			{
				ClearSearch();
				return;
			}

			// The previous search is cancelled before a new source is made, so only the latest
			// search's token stays live.
			CancelToken();
			_cancellationTokenSource = new CancellationTokenSource();
			try
			{
				// Handling the result, recording the page count and advancing the page all happen
				// after LoadPage returns. If the search throws, PageIndexToLoad is unchanged and
				// the same page is requested next time.
				await OwnerForm.ExecuteWithProgressAsync(async () =>
				{
					var searchResult = await LoadPage(_cancellationTokenSource.Token);
					onResultLoaded(searchResult);
					MaxPageCount = searchResult.NumPages;
					PageIndexToLoad++;
				});
			}
			catch (ArgumentException)
			{
			}
			catch (NoConnectionException)
			{
				// Without a connection the offline message is shown, and the current Items stay as
				// they were.
				Message = _noInternetConnectionErrorMessage;
			}
		}

		private async Task<SmartSearchResult> LoadPage(CancellationToken cancellationToken)
		{
			try
			{
				// Only follow-up pages get a trailing loading item, since page 1 replaces the list
				// anyway. The finally block takes it out again whether the search succeeds, fails
				// or is cancelled.
				if (PageIndexToLoad > 1)
				{
					AddLoadingIndicatorItem();
				}
				return await Search(cancellationToken);
			}
			finally
			{
				if (PageIndexToLoad > 1)
				{
					RemoveLoadingIndicatorItem();
				}
			}
		}

		private void ReplaceSearchResult(SmartSearchResult searchResult)
		{
			// The list is changed on the main thread. The old items are unloaded before the
			// collection is replaced.
			_mainThreadDispatcher.Invoke(() =>
			{
				UnloadItems();
				if (searchResult.NumHits == 0)
				{
					// Zero hits show the no-results text with the term filled in, along with an
					// empty list.
					Message = string.Format(Strings.SearchNoResults, _searchTerm);
					Items = new ObservableCollection<MassDataListItemViewModel>();
				}
				else
				{
					SetDefaultMessage();
					Items = CreateListItems(searchResult.Results.Objects);
				}
			});
		}

		private ObservableCollection<MassDataListItemViewModel> CreateListItems(IEnumerable<IDataObject> dataObjects)
		{
			var list = dataObjects
				.Select(CreateListItem)
				.ToList();
			// Favorite flags are filled in without awaiting, so items can appear before their
			// flags are set.
			_listItemIsFavoriteUpdater.UpdateFavoriteFlags(list).Forget();
			return new ObservableCollection<MassDataListItemViewModel>(list);
		}

		private MassDataListItemViewModel CreateListItem(IDataObject dataObject)
		{
			var coreDataObject = _coreDataObjectFactory.CreateCoreDataObject(dataObject);
			// FieldType.None together with the shared summary's names lets the smart search
			// handlers supply the caption, description and icon for every hit.
			coreDataObject.SetCustomFieldHandler(_listSummary.Caption, FieldType.None, _captionFieldHandler);
			coreDataObject.SetCustomFieldHandler(_listSummary.Description, FieldType.None, _descriptionFieldHandler);
			coreDataObject.SetCustomFieldHandler(_listSummary.Icon, FieldType.None, _iconFieldHandler);

			return new MassDataListItemViewModel(coreDataObject, _listSummary, _imageLoaderProvider);
		}

		public IAsyncCommand LoadNextPageCommand
		{
			get
			{
				return new AsyncCommand(
					LoadNextPageAsync
				);
			}
		}

		private async Task LoadNextPageAsync()
		{
			// A second next-page request is ignored while one is running, so the same page is not
			// fetched twice.
			if (_loadingInProgress)
			{
				return;
			}

			_loadingInProgress = true;
			try
			{
				// Nothing is requested once the last page reported by the previous result has been
				// loaded.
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
				// An empty page leaves both the list and the message unchanged.
				if (searchResult.NumHits == 0)
				{
					return;
				}
				SetDefaultMessage();
				var listsSearchResult = CreateListItems(searchResult.Results.Objects);
				Items.AddRange(listsSearchResult);
				OnPropertyChanged(nameof(Items));
			});
		}

		private void AddLoadingIndicatorItem()
		{
			Items.Add(new PageLoadingIndicatorItemViewModel());
		}

		private void RemoveLoadingIndicatorItem()
		{
			// This removes the last item, relying on the indicator added in LoadPage still being
			// last. On an empty list LastOrDefault gives null, and Remove returns false.
			Items.Remove(Items.LastOrDefault());
		}

		public ICommand ClearSearchCommand
		{
			get
			{
				return new SimpleCommand(ClearSearchAndRaiseSearchTermChange);
			}
		}

		public string SearchPlaceHolderText
		{
			get { return Strings.TableSearchButtonCaption; }
		}

		private void ClearSearchAndRaiseSearchTermChange()
		{
			ClearSearch();
			// ClearSearch writes the backing field directly, so this command must raise SearchTerm
			// itself for the bound text to empty.
			OnPropertyChanged(nameof(SearchTerm));
		}

		private void ClearSearch()
		{
			CancelToken();
			// Writing the field rather than the property avoids calling the setter, which would
			// run ClearSearch again.
			_searchTerm = string.Empty;
			UnloadItems();
			Items.Clear();
			SetDefaultMessage();
		}

		private void CancelToken()
		{
			_cancellationTokenSource?.Cancel();
		}

		private void UnloadItems()
		{
			if (_items == null)
			{
				return;
			}
			foreach (var mdlItem in _items)
			{
				mdlItem.OnUnload();
			}
		}

		public IAsyncCommand ItemSelectedCommand
		{
			get
			{
				return new AsyncCommand<MassDataListItemViewModel>(async (itemViewModel) =>
				{
					await DataObjectSelected(itemViewModel);
				});
			}
		}

		private async Task DataObjectSelected(MassDataListItemViewModel listItem)
		{
			// The selection is kept until ResetAfterClosingKeptForm clears it.
			SelectedItem = listItem;
			ICoreDataObject coreDataObject = listItem.Object;
			// A new context item is built from the object type and GGUID and fully loaded before
			// navigating, instead of reusing the list item's object.
			DataObjectContextItem dataObjectContextItem = new DataObjectContextItem(_dataObjectRepository, _coreDataObjectFactory);
			dataObjectContextItem.InitializeFromObjectTypeAndGuid(coreDataObject.ObjectType, coreDataObject.GGUID);

			await OwnerForm.ExecuteWithProgressAsync(async () =>
			{
				await dataObjectContextItem.LoadInitialAsync();
				NavigateTo(dataObjectContextItem);
			});
		}
		
		private void NavigateTo(IContextItem dataObjectContextItem)
		{
			OwnerForm.Navigate(new IntentProperty("smartdesign.base.OpenRecord")
			                   , dataObjectContextItem);
		}

		public IAsyncCommand OpenRadialMenuCommand
		{
			get
			{
				return new AsyncCommand<OpenRadialMenuForItemParameter>(
					OpenRadialMenuAsync
				);
			}
		}

		private async Task OpenRadialMenuAsync(OpenRadialMenuForItemParameter parameter)
		{
			MassDataListItemViewModel itemViewModel;
			// A null parameter, or one that yields no item, does nothing.
			if (parameter == null || !parameter.TryGetItem(out itemViewModel))
			{
				return;
			}

			await _radialMenuViewModelFactory.ShowForMassDataListItemAsync(
				WindowManager, OwnerForm, this, itemViewModel, parameter);
		}

		private void SetDefaultMessage()
		{
			// The default message is empty when online and the offline notice otherwise. Clearing
			// the search or receiving hits therefore keeps the notice visible while offline.
			Message = _deviceInfoProvider.NetworkConnectionAvailable
				? string.Empty
				: _noInternetConnectionErrorMessage;
		}

		public override void OnUnload()
		{
			// Items are unloaded and the running search is cancelled before the favorite handler
			// is detached and the base unload runs.
			UnloadItems();
			CancelToken();
			_favorizingHandler.FavoriteStateChanged -= OnItemFavorizationChanged;
			base.OnUnload();
		}

		public override void ResetAfterClosingKeptForm()
		{
			SelectedItem = null;
		}
	}
}
