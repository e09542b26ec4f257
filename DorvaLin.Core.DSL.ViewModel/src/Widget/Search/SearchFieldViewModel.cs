/*
 * Links a search field widget to a searchable mass-data context item and keeps the related
 * widgets' visibility in step with the search. ApplyContext finds the item, either by the name in
 * the target viewer's search property or as the context's primary item. It then subscribes to the
 * item's term and location events and may run an initial search from the form parameters. Every
 * search goes through ExecuteSearchAsync, which either clears the item or runs the search, then
 * recomputes which widgets are visible. OnUnload removes the event handlers and detaches the item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Definition.SearchField;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Context;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search
{
    public class SearchFieldViewModel : WidgetViewModel<ISearchFieldWidgetDefinition>
    {
        /// <summary>
        /// Null until ApplyContext finds an item and again after OnUnload; SearchAvailable checks
        /// it so that commands do nothing while it is null.
        /// </summary>
        private IMassDataContextItemWithSearch _searchContextItem;
		/// <summary>
		/// One-shot flag: the query filter is extended at most once per view model, however many
		/// searches run.
		/// </summary>
		private bool _contextItemQueryFilterExtended;
		/// <summary>
		/// Holds the term the context item last reported through SearchTermChanged, unlike the
		/// bound SearchTerm; visibility and clearing depend on this value.
		/// </summary>
		private string _currentSearchTerm;
		private string _searchTerm;

		public string SearchTerm
		{
			get
			{
				return _searchTerm;
			}
			set
			{
				// Skips PropertyChanged when the value is unchanged, so echoing the item's term
				// back into the property raises no extra notification.
				if(string.Equals(_searchTerm, value))
				{
					return;
				}

				_searchTerm = value;
				OnPropertyChanged(nameof(SearchTerm));
			}
		}

        private bool SearchAvailable => _searchContextItem != null;

        /// <summary>
        /// Each read builds a new command; the command parameter is the search term.
        /// </summary>
        public IAsyncCommand ExecuteSearchCommand => new AsyncCommand<string>(ExecuteSearchAsync);

        public IAsyncCommand ClearSearchCommand => new AsyncCommand(ClearSearchAsync);

        /// <summary>
        /// Returns null while no context item is attached, e.g. before ApplyContext finds one.
        /// </summary>
        public string SearchPlaceHolderText => _searchContextItem?.GetSearchPlaceholder();

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            AttachToContextItem();

            // Without a search item, no events are wired, visibility isn't updated and no initial
            // search runs.
            if (_searchContextItem == null)
            {
                return;
            }

            UpdateWidgetVisibilities();

            _searchContextItem.SearchTermChanged += OnSearchTermChanged;

            var searchContextItemWithSearchLocation = _searchContextItem as IMassDataContextItemWithSearchLocation;
            if (searchContextItemWithSearchLocation != null)
            {
                searchContextItemWithSearchLocation.SearchLocationChanged += OnSearchLocationChanged;
            }

            // Runs after the handlers are attached, so any SearchTermChanged raised during the
            // initial search reaches OnSearchTermChanged.
            await ExecuteInitialSearchAsync();
        }

        private void AttachToContextItem()
        {
            var searchMassDataContextItem = GetTargetViewer()?.SearchMassDataProperty;
            // A missing target viewer or an empty context item name both fall back to the primary
            // context item.
            if (string.IsNullOrEmpty(searchMassDataContextItem?.ContextItemName))
            {
                OwnerForm?.Context.TryGetPrimary(out _searchContextItem);
                return;
            }

            OwnerForm?.Context.TryGet(searchMassDataContextItem.ContextItemName, out _searchContextItem);
        }

        private async Task ExecuteInitialSearchAsync()
        {
            var formParameters = OwnerForm.Parameters.GetParameter<SearchFormParameter>();
            if (formParameters == null)
            {
                return;
            }

            var searchTerm = formParameters.SearchTerm;
            // Example: a null or empty term with ExecuteEmptySearch false does nothing; the same
            // term with it true searches for an empty string.
            if (!string.IsNullOrEmpty(searchTerm) || formParameters.ExecuteEmptySearch)
            {
                await ExecuteSearchAsync(searchTerm);
            }
        }

        private async Task ExecuteSearchAsync(string searchTerm)
        {
            if (!SearchAvailable)
            {
                return;
            }

            // An empty term clears the item only when the target viewer hides on empty; otherwise
            // the empty search still runs, with null normalised to "".
            if (string.IsNullOrEmpty(searchTerm) && Definition.HideTargetViewerWhenEmpty)
            {
                SearchTerm = string.Empty;
                _searchContextItem.ClearSearch();
            }
            else
            {
                // Extended before the first search so that the added filter already applies to it.
                ExtendContextItemQueryFilter();
                SearchTerm = searchTerm ?? string.Empty;
                await _searchContextItem.ExecuteSearchAsync(SearchTerm);
            }

            UpdateWidgetVisibilities();
        }

        private async Task ClearSearchAsync()
        {
            // Clears only when the item last reported a non-empty term; the clear goes through
            // ExecuteSearchAsync with "", which either clears or runs an empty search.
            if (!SearchAvailable || string.IsNullOrEmpty(_currentSearchTerm))
            {
                return;
            }

            await ExecuteSearchAsync(string.Empty);
        }

		private void ExtendContextItemQueryFilter()
		{
			if(_contextItemQueryFilterExtended)
			{
				return;
			}

			_contextItemQueryFilterExtended = true;

			var massDataContextItemWithQuery = _searchContextItem as IMassDataContextItemWithQuery;
			if(massDataContextItemWithQuery != null)
			{
				// For Address objects, an AND filter "Deactivated != true" is added to the query;
				// other types keep their query, but the flag is still set.
				if (massDataContextItemWithQuery.ObjectType?.Name == ObjectTypeNames.Address)
				{
					massDataContextItemWithQuery.Query = massDataContextItemWithQuery.Query.OverrideFilter(new BooleanComparisonFilter(FieldNames.Address.Deactivated, ComparisonOperator.NotEqual, true), true, LogicFilterType.And);
				}
			}
		}

        private void OnSearchTermChanged(object sender, EventArgs eventArgs)
        {
            if (_searchContextItem == null)
            {
                return;
            }

            _currentSearchTerm = _searchContextItem.SearchTerm;
            // Copies the reported term into the bound property, which notifies only on change.
            SearchTerm = _currentSearchTerm;
        }

        private void OnSearchLocationChanged(object sender, EventArgs eventArgs)
        {
            OnPropertyChanged(nameof(SearchPlaceHolderText));
        }

        private void UpdateWidgetVisibilities()
        {
            UpdateVisibilityOfTargetViewer();
            UpdateVisibilityOfWidgetsToHide();
        }

        private void UpdateVisibilityOfTargetViewer()
        {
            if (Definition == null)
            {
                return;
            }

            if (!Definition.HideTargetViewerWhenEmpty)
            {
                return;
            }

            var targetViewer = GetTargetViewer();
            if (targetViewer == null)
            {
                return;
            }

            // Example: a term of "x" with zero results keeps the viewer visible; with no term and
            // no objects, it is hidden.
            var visible = _searchContextItem?.MassData?.Objects.Any() == true || !string.IsNullOrEmpty(_currentSearchTerm);
            targetViewer.Visibility = visible;
        }

        private ISearchTargetViewModel GetTargetViewer()
        {
            if (string.IsNullOrEmpty(Definition.TargetViewer))
            {
                return null;
            }

            return OwnerForm.FindWidgetByName(Definition.TargetViewer) as ISearchTargetViewModel;
        }

        private void UpdateVisibilityOfWidgetsToHide()
        {
            // The listed widgets are shown only while no term is reported and are hidden once a
            // term exists. Every widget found must implement IViewModelWithVisibility, or the cast
            // throws.
            var visible = string.IsNullOrEmpty(_currentSearchTerm);
            foreach (var widgetToHide in GetWidgetsToHide())
            {
                ((IViewModelWithVisibility)widgetToHide).Visibility = visible;
            }
        }

        private IEnumerable<IWidgetViewModel> GetWidgetsToHide()
        {
            if (Definition.WidgetsToHide == null)
            {
                return Enumerable.Empty<IWidgetViewModel>();
            }

            // Names that FindWidgetByName doesn't resolve are dropped; the sequence is lazy and
            // looks the widgets up again each time it is enumerated.
            return Definition.WidgetsToHide
                .Select(widgetName => OwnerForm.FindWidgetByName(widgetName))
                .Where(widget => widget != null);
        }

        public override void OnUnload()
        {
            if (_searchContextItem != null)
            {
                _searchContextItem.SearchTermChanged -= OnSearchTermChanged;

                var searchContextItemWithSearchLocation = _searchContextItem as IMassDataContextItemWithSearchLocation;
                if (searchContextItemWithSearchLocation != null)
                {
                    searchContextItemWithSearchLocation.SearchLocationChanged -= OnSearchLocationChanged;
                }

                // Clearing the reference makes SearchAvailable false, so any command run after
                // unload returns at once.
                _searchContextItem = null;
            }

            base.OnUnload();
        }
    }
}
