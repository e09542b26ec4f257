/*
 * A view model for a search field that works through a mass-data context item with search support.
 * It sends typed terms and selected tags to that item, and shows or hides a target viewer and
 * other named widgets depending on whether a search is active. LoadInitialAsync must run before
 * ApplyContext: it finds the context item, which ApplyContext needs before it can subscribe to
 * search events, set up tag search and run an initial search taken from the form parameters. The
 * shown term comes from a local edit buffer and falls back to the context item's term. OnUnload
 * removes the event handlers and disposes the tag searcher.
 */
using VelreRa.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Definition.SearchField;
using DorvaLin.Core.DSL.ViewModel.Context;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Widget.Tags;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls.Text;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Text.RangeEditing;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.SearchField
{
  public class SearchFieldViewModel : WidgetViewModel<ISearchFieldWidgetDefinition>, ISearchWidgetViewModel, IWidgetViewModel, IViewModelWithVisibility, IBaseViewModel, System.ComponentModel.INotifyPropertyChanged
  {
    private readonly ISystemServices _systemServices;
    private readonly ICoreTagRepository _coreTagRepository;
    private readonly IImageProviders _imageProviders;
    /// <summary>
    /// The context item that searches go through. It is null when none was found or after unload,
    /// and then every search member returns early or reports no search.
    /// </summary>
    private IMassDataContextItemWithSearch _searchContextItem;
    /// <summary>
    /// Set on the first search so that ExtendContextItemQueryFilter changes the query at most once
    /// for each instance.
    /// </summary>
    private bool _contextItemQueryFilterExtended;
    /// <summary>
    /// Text the user has typed but not yet applied. Null means SearchTerm shows the context item's
    /// active term.
    /// </summary>
    private string _editingSearchTerm;
    private SearchFieldTagSearcher _tagSearcher;
    private ITagViewerViewModel _searchedTagViewerViewModel;
    private ITextRangeEditorEventListener _rangeEventListener;
    private CrossTextControlSuggestions _suggestions;

    /// <summary>
    /// Returns an empty string, never null, when there is no context item or no term on it.
    /// </summary>
    private string ActiveSearchTerm
    {
      get
      {
        IMassDataContextItemWithSearch searchContextItem = _searchContextItem;
        if (searchContextItem == null)
          return string.Empty;
        return searchContextItem.SearchTerm ?? string.Empty;
      }
    }

    public string SearchTerm
    {
      get
      {
        return _editingSearchTerm ?? ActiveSearchTerm;
      }
      set
      {
        // Compares the shown value before and after the change. For example, when the buffer is
        // null and the active term is "abc", setting "abc" fills the buffer but raises no
        // notification.
        string searchTerm = SearchTerm;
        _editingSearchTerm = value;
        if (string.Equals(searchTerm, SearchTerm))
          return;
        OnPropertyChanged("SearchTerm");
      }
    }

    public bool EmptySearchDisabled { get; set; }

    /// <summary>
    /// An empty search counts as allowed only when the host has not disabled it and the definition
    /// does not hide the target viewer when the search is empty.
    /// </summary>
    private bool EmptySearchAllowed
    {
      get
      {
        return !EmptySearchDisabled && !Definition.HideTargetViewerWhenEmpty;
      }
    }

    public bool HasActiveSearch
    {
      get
      {
        if (SearchAvailable)
          return !string.IsNullOrEmpty(ActiveSearchTerm) || ActiveSearchedTags.Any();
        return false;
      }
    }

    /// <summary>
    /// While empty search is allowed, this is true as soon as a context item is attached, even with
    /// no term and no tags.
    /// </summary>
    public bool HasActiveOrEmptySearch
    {
      get
      {
        if (SearchAvailable)
          return EmptySearchAllowed || HasActiveSearch;
        return false;
      }
    }

    public event EventHandler ActiveSearchChanged;

    public bool TagSearchEnabled { get; set; }

    private bool SearchAvailable
    {
      get
      {
        return _searchContextItem != null;
      }
    }

    private bool TagSearchAvailable
    {
      get
      {
        if (SearchAvailable && TagSearchEnabled)
          return _searchContextItem.TagSearchAvailable;
        return false;
      }
    }

    private IReadOnlyCollection<ICoreSmartTag> ActiveSearchedTags
    {
      get
      {
        IMassDataContextItemWithSearch searchContextItem = _searchContextItem;
        if (searchContextItem == null)
          return Array.Empty<ICoreSmartTag>();
        return searchContextItem.SearchedTags ?? Array.Empty<ICoreSmartTag>();
      }
    }

    /// <summary>
    /// Each read creates a new command that wraps the single-argument ExecuteSearchAsync.
    /// </summary>
    public IAsyncCommand<string> ExecuteSearchCommand
    {
      get
      {
        return new AsyncCommand<string>(ExecuteSearchAsync);
      }
    }

    public IAsyncCommand ClearSearchCommand
    {
      get
      {
        return new AsyncCommand(ClearSearchAsync);
      }
    }

    /// <summary>
    /// Always false, so a search runs only when ExecuteSearchCommand executes.
    /// </summary>
    public bool SearchAsYouType
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// The placeholder text depends on whether tag search is available. It falls back to an empty
    /// string when no context item is attached.
    /// </summary>
    public string Placeholder
    {
      get
      {
        IMassDataContextItemWithSearch searchContextItem = _searchContextItem;
        string str;
        if (searchContextItem == null)
        {
          str = (string) null;
        }
        else
        {
          bool tagSearchAvailable = TagSearchAvailable;
          str = ContextExtensions.GetSearchPlaceholder(searchContextItem, tagSearchAvailable);
        }
        return str ?? string.Empty;
      }
    }

    internal DorvaLin.Core.Framework.Common.Progress.IProgressTracker TagSearchProgressTracker
    {
      get
      {
        return _tagSearcher?.ProgressTracker;
      }
    }

    public SearchFieldViewModel(ISystemServices systemServices, Framework.Data.Tagging.ICoreTagRepository coreTagRepository, IImageProviders imageProviders)
    {
      _systemServices = systemServices;
      _coreTagRepository = coreTagRepository;
      _imageProviders = imageProviders;
    }

    public override async Task LoadInitialAsync(IContext context)
    {
      // The context item has to be attached here, because ApplyContext returns early when none is
      // attached.
      await base.LoadInitialAsync(context);
      AttachToContextItem(context);
      if (!HasActiveSearch)
        return;
      // Raised only when the context item already carries a term or tags.
      EventHandler eventHandler = ActiveSearchChanged;
      if (eventHandler == null)
        return;
      eventHandler(this, EventArgs.Empty);
    }

    public override async Task ApplyContext(IContext context)
    {
      await base.ApplyContext(context);
      if (_searchContextItem == null)
        return;
      // Visibilities are applied before the initial search, so widgets start in the state that
      // matches the context item's current criteria.
      UpdateWidgetVisibilities();
      IMassDataContextItemWithSearchLocation searchContextItem = _searchContextItem as IMassDataContextItemWithSearchLocation;
      if (searchContextItem != null)
        searchContextItem.SearchLocationChanged += (OnSearchLocationChanged);
      // TagSearchEnabled must already be set at this point, because tag search is set up only once
      // per ApplyContext.
      InitializeTagSearch();
      _searchContextItem.SearchCriteriaChanged += (OnSearchCriteriaChanged);
      await ExecuteInitialSearchAsync();
    }

    private void AttachToContextItem(IContext context)
    {
      // The target viewer's search property names the context item to use. Without a name, the
      // context's primary item is used.
      MassDataContextItemProperty searchMassDataProperty = GetTargetViewer()?.SearchMassDataProperty;
      string ContextItemName = searchMassDataProperty != null ? ((ContextItemProperty) searchMassDataProperty).ContextItemName : (string) null;
      if (string.IsNullOrEmpty(ContextItemName))
        context.TryGetPrimary(out _searchContextItem);
      else
        context.TryGet(ContextItemName, out _searchContextItem);
    }

    private async Task ExecuteInitialSearchAsync()
    {
      // A null parameter means no initial search. An empty term runs only when ExecuteEmptySearch
      // is set.
      SearchFormParameter parameter = OwnerForm.Parameters.GetParameter<SearchFormParameter>();
      if (parameter == null)
        return;
      string searchTerm = parameter.SearchTerm;
      if (string.IsNullOrEmpty(searchTerm) && !parameter.ExecuteEmptySearch)
        return;
      await ExecuteSearchAsync(searchTerm);
    }

    private async Task ClearSearchAsync()
    {
      // When a term is active, an empty search is executed; depending on EmptySearchAllowed, that
      // either clears the search or runs an empty one. Otherwise only the edit buffer is reset.
      if (SearchAvailable && !string.IsNullOrEmpty(ActiveSearchTerm))
        await ExecuteSearchAsync(string.Empty);
      else
        SearchTerm = string.Empty;
    }

    private async Task ExecuteSearchAsync(string searchTerm)
    {
      // When TrySelectFirstTagSuggestion returns true, no search is executed here.
      if (_tagSearcher != null && _tagSearcher.TrySelectFirstTagSuggestion())
        return;
      // The tags already on the context item are passed along, so a new term keeps the current tag
      // criteria.
      await ExecuteSearchAsync(searchTerm ?? string.Empty, ActiveSearchedTags);
    }

    private async Task ExecuteSearchAsync(string searchTerm, IReadOnlyCollection<ICoreSmartTag> tagsToSearch)
    {
      if (!SearchAvailable)
        return;
      ExtendContextItemQueryFilter();
      // There are three cases. With no term, no tags and empty search not allowed, the search is
      // cleared. With any tags, the tag overload runs. Otherwise a term-only search runs, which
      // can be an empty term when empty search is allowed.
      if (string.IsNullOrEmpty(searchTerm) && !tagsToSearch.Any() && !EmptySearchAllowed)
        _searchContextItem.ClearSearch();
      else if (tagsToSearch.Any())
        await _searchContextItem.ExecuteSearchAsync(searchTerm, (IEnumerable<ICoreSmartTag>) tagsToSearch);
      else
        await _searchContextItem.ExecuteSearchAsync(searchTerm);
    }

    /// <summary>
    /// For a context item whose object type is Address, the query is given a filter on Deactivated
    /// not equal to true, joined with And. The flag is set before the type check, so other items
    /// are also checked only once.
    /// </summary>
    private void ExtendContextItemQueryFilter()
    {
      if (_contextItemQueryFilterExtended)
        return;
      _contextItemQueryFilterExtended = true;
      IMassDataContextItemWithQuery withQuery = _searchContextItem as IMassDataContextItemWithQuery;
      if (withQuery == null || ((IContextItemWithObjectType) withQuery).ObjectType?.Name != LorleRix.DomainEntity.ObjectTypeNames.Address)
        return;
      withQuery.Query = QueryUtils.OverrideFilter(withQuery.Query, new LorleRix.DomainEntity.Query.ComparisonFilter.BooleanComparisonFilter(LorleRix.DomainEntity.FieldNames.Address.Deactivated, LorleRix.DomainEntity.Query.ComparisonOperator.NotEqual, new bool?(true)), true, LorleRix.DomainEntity.Query.LogicFilterType.And);
    }

    private void OnSearchCriteriaChanged(object sender, EventArgs eventArgs)
    {
      if (_searchContextItem == null)
        return;
      // Dropping the buffer makes SearchTerm show the criteria now held by the context item.
      _editingSearchTerm = (string) null;
      OnPropertyChanged("SearchTerm");
      UpdateWidgetVisibilities();
      EventHandler activeSearchChanged = ActiveSearchChanged;
      if (activeSearchChanged == null)
        return;
      activeSearchChanged(this, EventArgs.Empty);
    }

    private void OnSearchLocationChanged(object sender, EventArgs eventArgs)
    {
      OnPropertyChanged("Placeholder");
    }

    private void UpdateWidgetVisibilities()
    {
      UpdateVisibilityOfTargetViewer();
      UpdateVisibilityOfWidgetsToHide();
      // Notification for HasActiveOrEmptySearch is raised every time, whether or not either
      // visibility update applied.
      OnPropertyChanged(nameof (HasActiveOrEmptySearch));
    }

    private void UpdateVisibilityOfTargetViewer()
    {
      // Acts only when the definition hides the target viewer on empty search. Otherwise the
      // viewer's visibility is left unchanged.
      if (Definition == null || !Definition.HideTargetViewerWhenEmpty)
        return;
      ISearchTargetViewModel targetViewer = GetTargetViewer();
      if (targetViewer == null)
        return;
      targetViewer.Visibility = HasActiveOrEmptySearch;
    }

    private ISearchTargetViewModel GetTargetViewer()
    {
      // Returns null when no viewer is named, when the name is not found on the owner form, or
      // when the widget is not an ISearchTargetViewModel.
      if (string.IsNullOrEmpty(Definition.TargetViewer))
        return (ISearchTargetViewModel) null;
      return OwnerForm.FindWidgetByName(Definition.TargetViewer) as ISearchTargetViewModel;
    }

    private void UpdateVisibilityOfWidgetsToHide()
    {
      // These widgets get the opposite visibility to the target viewer: they are shown only while
      // there is neither an active search nor an allowed empty search.
      bool hasActiveOrEmptySearch = HasActiveOrEmptySearch;
      using (IEnumerator<IWidgetViewModel> enumerator = GetWidgetsToHide().GetEnumerator())
      {
        while (enumerator.MoveNext())
          ((IViewModelWithVisibility) enumerator.Current).Visibility = !hasActiveOrEmptySearch;
      }
    }

    private IEnumerable<IWidgetViewModel> GetWidgetsToHide()
    {
      if (Definition.WidgetsToHide == null)
        return (IEnumerable<IWidgetViewModel>) Array.Empty<IWidgetViewModel>();
      // Names that are not found on the owner form are skipped.
      return Definition.WidgetsToHide.Select(widgetName => OwnerForm.FindWidgetByName(widgetName)).Where(widget => widget != null);
    }

    public ITagViewerViewModel SearchedTags
    {
      get
      {
        return _searchedTagViewerViewModel;
      }
      set
      {
        _searchedTagViewerViewModel = value;
        OnPropertyChanged(nameof (SearchedTags));
      }
    }

    public Framework.Common.Text.RangeEditing.ITextRangeEditorEventListener RangeEventListener
    {
      get
      {
        return _rangeEventListener;
      }
      private set
      {
        _rangeEventListener = value;
        OnPropertyChanged("RangeEventListener");
      }
    }

    public CrossTextControlSuggestions Suggestions
    {
      get
      {
        return _suggestions;
      }
      private set
      {
        _suggestions = value;
        OnPropertyChanged("Suggestions");
      }
    }

    private void InitializeTagSearch()
    {
      // The tag searcher is created only when TagSearchEnabled is true and the context item
      // supports tag search. Otherwise SearchedTags, RangeEventListener and Suggestions keep their
      // previous values.
      if (!TagSearchAvailable)
        return;
      // Searches requested by the tag searcher are started with Forget, so the callback does not
      // wait for them.
      _tagSearcher = new SearchFieldTagSearcher(_coreTagRepository, _systemServices, _imageProviders, _searchContextItem, (searchTerm, tags) => ExecuteSearchAsync(searchTerm, tags).Forget());
      // Passing the searcher's parts through the notifying properties lets bound views pick them
      // up.
      SearchedTags = _tagSearcher.SearchedTags;
      RangeEventListener = _tagSearcher.RangeEventListener;
      Suggestions = _tagSearcher.Suggestions;
    }

    public override void OnUnload()
    {
      if (_searchContextItem != null)
      {
        _searchContextItem.SearchCriteriaChanged -= (OnSearchCriteriaChanged);
        IMassDataContextItemWithSearchLocation withSearchLocation = _searchContextItem as IMassDataContextItemWithSearchLocation;
        if (withSearchLocation != null)
          withSearchLocation.SearchLocationChanged -= (OnSearchLocationChanged);
        // Clearing the item makes SearchAvailable false, so later commands and handlers do
        // nothing.
        _searchContextItem = (IMassDataContextItemWithSearch) null;
      }
      _tagSearcher?.Dispose();
      base.OnUnload();
    }
  }
}
