/*
 * Shows the app network items of one group as a list and navigates to the item the user picks.
 * Initialize takes the group from the owner form's parameters, falling back to the repository
 * root, and builds one item view model per child. It then creates a nested search field whose
 * executed terms call back into SearchApps. A non-empty term replaces the list with title matches
 * from the whole tree, deduplicated by item id and sorted by name; an empty term restores the
 * group's children. Selecting an item builds a navigation request and navigates, and any failure
 * is logged and shown in a dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.InApp;
using DorvaLin.Core.DSL.ViewModel.Widget.Search;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls.Text;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Text.RangeEditing;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Appselection {
	public class AppSelectorViewModel : WidgetViewModel, ISearchableWidgetViewModel {
		private static readonly ILogger Logger = LogManager.Get<AppSelectorViewModel>();

		private readonly IAppNetworkItemRepository _appNetworkItemRepository;
		private readonly INavigationService _navigationService;
		private readonly IMainThreadDispatcher _mainThreadDispatcher;
		private readonly IDialogManager _dialogManager;
		public IAppSelectorSizeProvider AppSelectorSizeProvider { get; }

		public IGroupAppNetworkItem Group { get; private set; }

		public string Caption { get; internal set; }

		private IReadOnlyList<AppNetworkItemViewModel> _inApps;
		public IReadOnlyList<AppNetworkItemViewModel> InApps
		{
			// Returns an empty array while nothing is assigned, so bindings never receive null
			// before Initialize runs.
			get => _inApps ?? Array.Empty<AppNetworkItemViewModel>();
			set
			{
				_inApps = value;
				OnPropertyChanged(nameof(InApps));
			}
		}

		/// <summary>
		/// Each read of this property creates a new command instance.
		/// </summary>
		public IAsyncCommand InAppSelectedCommand => new AsyncCommand<AppNetworkItemViewModel>(OnItemSelectedAsync);

		public AppSelectorViewModel(IAppNetworkItemRepository appNetworkItemRepository, INavigationService navigationService,
			IDeviceInfoProvider deviceInfoProvider, IMainThreadDispatcher mainThreadDispatcher, IDialogManager dialogManager) {
			AppSelectorSizeProvider = new AppSelectorSizeProviderViewModel(deviceInfoProvider);
			_appNetworkItemRepository = appNetworkItemRepository;
			_navigationService = navigationService;
			_mainThreadDispatcher = mainThreadDispatcher;
			_dialogManager = dialogManager;
		}

		public override void Initialize() {
			base.Initialize();

			Group = OwnerForm?.Parameters.GetParameter<AppSelectorFormParameter>()?.Group ?? _appNetworkItemRepository.RootGroup;
			UpdateApps();

			// Caption is a plain auto-property, so this assignment raises no property change
			// notification.
			Caption = Group.Title;

			// The search field's clear path calls UpdateApps, which reads Group, so Group must be
			// set before this runs.
			InitializeSearch();
		}

		/// <summary>
		/// Each call builds new item view models, replaces the list and raises a change for InApps.
		/// </summary>
		private void UpdateApps() => InApps = Group.Children.Select(CreateItemViewModel).ToList();

		private AppNetworkItemViewModel CreateItemViewModel(IAppNetworkItem appNetworkItem)
			=> new AppNetworkItemViewModel(appNetworkItem);

		private async Task OnItemSelectedAsync(AppNetworkItemViewModel appNetworkItemViewModel) {
			var appNetworkItem = appNetworkItemViewModel?.AppNetworkItem;
			// Navigation requests are created from OwnerForm, so a null item or a missing form
			// makes selection a no-op.
			if (appNetworkItem == null || OwnerForm == null) {
				return;
			}
			await NavigateToItemAsync(appNetworkItem);
		}

		private async Task NavigateToItemAsync(IAppNetworkItem appNetworkItem) {
			try {
				var navigationRequestTask = appNetworkItem.CreateNavigationRequestAsync(OwnerForm);
				// If the request task has already finished with a non-null request, navigation
				// happens at once without a progress indicator. A faulted task takes the other
				// path, where the await rethrows into the catch. A completed null result also
				// takes that path and then skips navigation.
				if (navigationRequestTask.Status == TaskStatus.RanToCompletion && navigationRequestTask.Result != null) {
					_navigationService.Navigate(navigationRequestTask.Result);
					return;
				}

				await ExecuteWithProgressAsync(async () => {
					var navigationRequest = await navigationRequestTask;
					if (navigationRequest != null) {
						// Navigation is dispatched to the main thread rather than run on whichever
						// thread resumes after the await.
						_mainThreadDispatcher.Invoke(() => _navigationService.Navigate(navigationRequest));
					}
				});
			} catch (Exception e) {
				Logger.Error("Cannot navigate to app with reference \"" + appNetworkItem.Reference.Url + "\"", e);

				// Only an InvalidAppNetworkNavigationException with a non-empty DisplayMessage
				// shows its own text; every other failure shows the generic unknown-error string.
				string message = e is InvalidAppNetworkNavigationException appNavigationEx && !string.IsNullOrEmpty(appNavigationEx.DisplayMessage)
					? appNavigationEx.DisplayMessage
					: Strings.ErrorMessageUnknownError;

				await _dialogManager.ShowDialogAsync(Strings.DialogHintTitle, message);
			}
		}

		#region Search

		public bool SearchAvailable => true;

		public string SearchCommandTitle => Strings.AppSelectorSearchLabel;

		private bool _messageVisible;
		public bool MessageVisible
		{
			get => _messageVisible;
			private set
			{
				_messageVisible = value;
				OnPropertyChanged(nameof(MessageVisible));
			}
		}

		private string _message = string.Empty;
		public string Message
		{
			get => _message;
			private set
			{
				_message = value;
				OnPropertyChanged(nameof(Message));

				// Visibility is derived from the text, so setting Message to null or empty also
				// hides it.
				MessageVisible = !string.IsNullOrEmpty(_message);
			}
		}

		private AppSelectorSearchFieldViewModel _searchField;
		public ISearchWidgetViewModel SearchField => _searchField;
		public bool SearchFieldVisibleByDefault => false;

		private bool _searchFieldVisible;
		public bool SearchFieldVisible
		{
			get => _searchFieldVisible;
			set
			{
				_searchFieldVisible = value;
				OnPropertyChanged(nameof(SearchFieldVisible));
			}
		}

		private bool _searchFieldFocused;
		public bool SearchFieldFocused
		{
			get => _searchFieldFocused;
			set
			{
				_searchFieldFocused = value;
				OnPropertyChanged(nameof(SearchFieldFocused));
			}
		}

		private bool _toolbarSearchEnabled;
		public bool ToolbarSearchEnabled
		{
			get => _toolbarSearchEnabled;
			private set
			{
				_toolbarSearchEnabled = value;
				OnPropertyChanged(nameof(ToolbarSearchEnabled));
			}
		}

		private void InitializeSearch() {
			// The search field receives SearchApps as its callback and is initialized with a
			// fresh, empty widget definition.
			_searchField = new AppSelectorSearchFieldViewModel(SearchApps);
			_searchField.Initialize(new BaseWidgetDefinition(), OwnerForm);
		}

		public void OnExternalSearchAttached() {
			// Nothing in this class sets ToolbarSearchEnabled back to false.
			ToolbarSearchEnabled = true;
		}

		private void SearchApps(string searchTerm = null) {
			// A null or empty term restores the current group's children and clears any no-results
			// message.
			if (string.IsNullOrEmpty(searchTerm)) {
				UpdateApps();
				Message = string.Empty;
				return;
			}

			var results = new List<AppNetworkItemViewModel>();
			var resultIds = new HashSet<string>();
			// The search starts at the repository root, not at the current Group, so results can
			// come from outside the shown group.
			SearchApps(searchTerm, _appNetworkItemRepository.RootGroup, results, resultIds);
			// Results are ordered by Name using a culture-aware, case-insensitive comparison.
			results.Sort(CompareItems);

			Message = results.Any()
				? string.Empty
				: SearchUtils.CreateNoSearchResultMessage(searchTerm);
			InApps = results;

			int CompareItems(AppNetworkItemViewModel left, AppNetworkItemViewModel right) =>
				string.Compare(left.Name, right.Name, StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// Walks the tree depth-first; groups are only descended into and never added, and a leaf
		/// matches when its non-empty Title contains the term, ignoring case (term "rep" matches
		/// "Reports").
		/// </summary>
		private void SearchApps(string searchTerm, IGroupAppNetworkItem group, List<AppNetworkItemViewModel> results,
			HashSet<string> resultIds) {
			foreach (var subItem in group.Children) {
				if (subItem is IGroupAppNetworkItem subGroup) {
					SearchApps(searchTerm, subGroup, results, resultIds);
					continue;
				}

				if (!string.IsNullOrEmpty(subItem.Title) && subItem.Title.IndexOf(searchTerm, StringComparison.CurrentCultureIgnoreCase) >= 0) {
					// avoid duplicates
					string reportId = subItem.Reference.ItemId;
					// The first occurrence of an ItemId wins, so an item reachable through two
					// groups appears once.
					if (!resultIds.Contains(reportId)) {
						results.Add(CreateItemViewModel(subItem));
						resultIds.Add(reportId);
					}
				}
			}
		}

		private class AppSelectorSearchFieldViewModel : WidgetViewModel, ISearchWidgetViewModel {
			private readonly Action<string> _searchFunc;

			public string SearchTerm
			{
				// While typing, the unexecuted edit is shown; otherwise the last executed term, or
				// empty if neither exists.
				get => _editingSearchTerm ?? _executedSearchTerm ?? string.Empty;
				set
				{
					var currentSearchTerm = SearchTerm;
					_editingSearchTerm = value;
					// Notifies only when the visible value changes: with executed "ab" and no
					// edit, setting "ab" raises nothing.
					if (!string.Equals(currentSearchTerm, SearchTerm)) {
						OnPropertyChanged(nameof(SearchTerm));
					}
				}
			}

			private string _editingSearchTerm;
			private string _executedSearchTerm;

			/// <summary>
			/// Follows the visible term, so an unexecuted edit already counts as an active search.
			/// </summary>
			public bool HasActiveSearch => !string.IsNullOrEmpty(SearchTerm);
			public event EventHandler ActiveSearchChanged;

			public IAsyncCommand<string> ExecuteSearchCommand => new AsyncCommand<string>(ExecuteSearchAsync);
			public IAsyncCommand ClearSearchCommand => new AsyncCommand(ClearSearchAsync);

			public bool SearchAsYouType => true;

			public string Placeholder => Strings.AppSelectorSearchLabel;

			public ITextRangeEditorEventListener RangeEventListener => null;

			public CrossTextControlSuggestions Suggestions => null;

			public AppSelectorSearchFieldViewModel(Action<string> searchFunc) {
				_searchFunc = searchFunc;
			}

			private Task ExecuteSearchAsync(string searchTerm) {
				ExecuteSearch(searchTerm);
				return Task.CompletedTask;
			}

			private Task ClearSearchAsync() {
				// Clearing is executing an empty term, which SearchApps treats as restoring the
				// group's children.
				ExecuteSearch(string.Empty);
				return Task.CompletedTask;
			}

			private void ExecuteSearch(string searchTerm) {
				// Both flags are computed before the edit is discarded because SearchTerm depends
				// on it. With executed "a" and edit "ab", ExecuteSearch("ab") runs the search but
				// raises no SearchTerm change or ActiveSearchChanged, since the visible text stays
				// "ab".
				bool queryChanged = !string.Equals(searchTerm, _executedSearchTerm);
				bool searchTermChanged = !string.Equals(searchTerm, SearchTerm);
				_editingSearchTerm = null;

				if (queryChanged) {
					_executedSearchTerm = searchTerm;
				}
				if (searchTermChanged) {
					OnPropertyChanged(nameof(SearchTerm));
					ActiveSearchChanged?.Invoke(this, EventArgs.Empty);
				}
				if (queryChanged) {
					_searchFunc(searchTerm);
				}
			}
		}

		#endregion
	}
}
