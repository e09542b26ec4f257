/*
 * Searches and bulk-selects a list of importable contacts. SetContacts ends the progress started
 * in Initialize, stores the full set and subscribes to each item's IsSelectedChanged. Each change
 * to SearchTerm schedules DoSearch through a delayed executor, which rebuilds Items from the full
 * set by caption or description. AllSelected acts on the shown subset when the list is filtered
 * and on all contacts otherwise. Item changes feed back to recompute it, and a flag guards this
 * during bulk changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Util;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.AddressImport
{
    public class ContactsSelectorViewModel : WidgetViewModel<IWidgetDefinition>
    {
       
        /// <summary>
        /// Delay passed to the delayed executor for searches. Terms shorter than the minimum show
        /// the full list: "a" shows everything, while "an" filters.
        /// </summary>
        private const int DELAY_SEARCH_MSECS = 500;
        private const int MINIMUM_SEARCH_TERM_LENGTH = 2;

        private readonly IDelayedExecutor _delayedExecutor;

        /// <summary>
        /// Items is built from the same item instances as this full set, so a selection made
        /// through Items shows up in the counts.
        /// </summary>
        private ObservableCollection<ContactsSelectorItemViewModel> _allContacts;
       
        private bool _searchNoResultsMessageVisible;
        private string _searchTerm;
        private string _searchNoResultsMessage;
        private ObservableCollection<ContactsSelectorItemViewModel> _items = new ObservableCollection<ContactsSelectorItemViewModel>();

        private bool _massSelectionInProgress;
        private bool _allSelected;
        private bool _allSelectedVisible;
       
        public ContactsSelectorViewModel(IDelayedExecutorFactory delayedExecutorFactory)
        {
            _delayedExecutor = delayedExecutorFactory.CreateDelayedExecutor(DoSearch, DELAY_SEARCH_MSECS);
        }

        public string SearchPlaceholderText => Strings.SearchPlaceholder;
        
        public string NumberOfSelectedContactsLabel => GetNumberOfSelectedContactsLabel();

        public bool SearchNoResultsMessageVisible
        {
            get => _searchNoResultsMessageVisible;
            // Showing the no-results message hides the all-selected toggle, and hiding it shows
            // the toggle again.
            private set
            {
                _searchNoResultsMessageVisible = value;
                AllSelectedVisible = !_searchNoResultsMessageVisible;
                OnPropertyChanged();
            }
        }
        
        public string SearchTerm
        {
            get => _searchTerm;
            set
            {
                // An unchanged value returns early, so no search is scheduled.
                if (_searchTerm == value)
                    return;

                _searchTerm = value;
                _delayedExecutor.ExecuteDelayed();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Clearing sets an empty term, which schedules a search that restores the full list.
        /// </summary>
        public ICommand ClearSearchCommand => new SimpleCommand(ClearSearch);

        public void ClearSearch()
        {
            SearchTerm = string.Empty;
        }
        
        public string SearchNoResultsMessage
        {
            get => _searchNoResultsMessage;
            private set
            {
                _searchNoResultsMessage = value;
                OnPropertyChanged();
            }
        }
        
        public ObservableCollection<ContactsSelectorItemViewModel> Items
        {
            get => _items;
            private set
            {
                _items = value;
                OnPropertyChanged();
            } 
        }
        
        /// <summary>
        /// Flipping IsSelected raises the item's IsSelectedChanged, which recomputes AllSelected
        /// and the count label.
        /// </summary>
        public ICommand ToggleItemSelectedCommand => new SimpleCommand<ContactsSelectorItemViewModel>(
            item => { item.IsSelected = !item.IsSelected; });

        private bool ListIsFiltered
        {
            // True only when Items shows a non-empty proper subset, for example 3 of 10 contacts.
            // An empty Items counts as unfiltered.
            get { return Items != null && Items.Count > 0 && !(_allContacts.Count == Items.Count); }
        }
        
        public override void Initialize()
        {
            base.Initialize();
            
            // SetContacts finishes this progress, so it is expected to follow Initialize.
            OwnerForm?.ProgressTracker.Start();
           
        }

        public void SetContacts(IEnumerable<ContactsSelectorItemViewModel> allContacts)
        {
            OwnerForm?.ProgressTracker.Finish();
            
            // The sequence is copied, so later changes to the passed collection are not seen.
            _allContacts = new ObservableCollection<ContactsSelectorItemViewModel>(allContacts);
            
            UpdateAllSelected();
          
            RegisterContactsSelectedChange();

            // When a term was typed before the contacts arrived, the search runs at once instead
            // of waiting for the delay.
            if (string.IsNullOrEmpty(SearchTerm))
            {
                ShowAllContacts();
                return;
            }

            DoSearch(CancellationToken.None);
        }

        private Task DoSearch(CancellationToken cancellationToken)
        {
            // Before SetContacts there is nothing to search, so delayed runs do nothing.
            if (_allContacts == null)
                return Task.CompletedTask;

            // Reset on every search; FilterItems shows the message again only for a term that
            // matches nothing.
            SearchNoResultsMessageVisible = false;
            
            FilterItems();
            UpdateAllSelected();
            
            return Task.CompletedTask;
        }

        private void FilterItems()
        {
            if (string.IsNullOrWhiteSpace(SearchTerm) || SearchTerm.Length < MINIMUM_SEARCH_TERM_LENGTH)
            {
                ShowAllContacts();
                return;
            }
            
            var searchTermMatcher = new SearchTermMatcher(SearchTerm);

            // A contact matches when either its caption or its description matches the term.
            var filteredContacts = _allContacts.Where(vm => MatchSearchTerm(vm, searchTermMatcher)).ToList();
            ShowFilteredContacts(filteredContacts);
       
            // On no match, ShowFilteredContacts leaves Items with its previous contents, and the
            // message naming the term replaces the all-selected toggle.
            SearchNoResultsMessageVisible = !filteredContacts.Any() && !string.IsNullOrEmpty(SearchTerm);

            if (SearchNoResultsMessageVisible)
                SearchNoResultsMessage = GetNoResultMessage(SearchTerm);
        }

        private void ShowFilteredContacts(List<ContactsSelectorItemViewModel> contacts)
        {
            if (contacts.Any())
            {
                Items = new ObservableCollection<ContactsSelectorItemViewModel>(contacts);
            }
        }

        private void ShowAllContacts()
        {
            Items = new ObservableCollection<ContactsSelectorItemViewModel>(_allContacts);
            AllSelectedVisible = true;
        }
        

        private bool MatchSearchTerm(ContactsSelectorItemViewModel contactsSelectorItemViewModel, SearchTermMatcher searchTermMatcher)
        {
            return 
                searchTermMatcher.DoesMatchSearchTerm(contactsSelectorItemViewModel.Caption) ||
                searchTermMatcher.DoesMatchSearchTerm(contactsSelectorItemViewModel.Description);
        }

        
        private string GetNoResultMessage(string searchTerm)
        {
            return SearchUtils.CreateNoSearchResultMessage(searchTerm);
        }
        
        private string GetNumberOfSelectedContactsLabel()
        {
            // Counts cover all contacts, not only the shown ones. The format string gets the
            // selected count and then the total, wrapped in parentheses; with 4 of 10 selected it
            // receives 4 and 10.
            var count = _allContacts?.Count ?? 0;
            var selectedCount = _allContacts?.Count(c => c.IsSelected) ?? 0;

            return $"({string.Format(Strings.ContactImportNumberOfSelectedContactsLabel, selectedCount, count)})";
        }

        public bool AllSelected
        {
            get => _allSelected;
            set
            {
                // Equal values return early. When the list is filtered, only the shown items
                // change: with 3 of 10 shown, setting true selects just those 3.
                if (_allSelected == value)
                    return;

                _allSelected = value;
                SetIsSelectedForAllContacts(_allSelected);
                OnPropertyChanged();
                OnPropertyChanged(nameof(NumberOfSelectedContactsLabel));
            }
        }

        public string AllSelectedLabel => Strings.ContactImportAllContacts;

        public bool AllSelectedVisible
        {
            get => _allSelectedVisible;
            set
            {
                _allSelectedVisible = value;
                OnPropertyChanged("AllSelectedVisible");
            }
        }
        
        public ICommand ToggleAllSelectedCommand => new SimpleCommand(() => { AllSelected = !AllSelected; });

        private void RegisterContactsSelectedChange()
        {
            if (_allContacts == null)
                return;

            foreach (var contactsSelectorItemViewModel in _allContacts)
            {
                contactsSelectorItemViewModel.IsSelectedChanged += OnContactIsSelectedChanged;
            }
        }

        private void UnregisterContactsSelectedChange()
        {
            if (_allContacts == null)
                return;

            foreach (var contactsSelectorItemViewModel in _allContacts)
            {
                contactsSelectorItemViewModel.IsSelectedChanged -= OnContactIsSelectedChanged;
            }
        }

        private void SetIsSelectedForAllContacts(bool isSelected)
        {
            // The flag suppresses the per-item recompute while each IsSelected is set; finally
            // clears it even if a setter throws.
            _massSelectionInProgress = true;
            try
            {
                if (ListIsFiltered)
                {
                    foreach (var contactsSelectorItemViewModel in Items)
                    {
                        contactsSelectorItemViewModel.IsSelected = isSelected;
                    }
                }
                else
                {
                    foreach (var contactsSelectorItemViewModel in _allContacts)
                    {
                        contactsSelectorItemViewModel.IsSelected = isSelected;
                    }
                }
            }
            finally
            {
                _massSelectionInProgress = false;
            }
        }

        private void OnContactIsSelectedChanged(object sender, EventArgs eventArgs)
        {
            if (_massSelectionInProgress)
                return;
            
            UpdateAllSelected();
        }

        private void UpdateAllSelected()
        {
            // Writes the field directly, bypassing the setter, so recomputing never reselects
            // items. With no contacts, All yields true, so AllSelected reads true.
            _allSelected = ListIsFiltered
                ? Items.All(contact => contact.IsSelected)
                : _allContacts.All(contact => contact.IsSelected);
            
            OnPropertyChanged(nameof(AllSelected));
            OnPropertyChanged(nameof(NumberOfSelectedContactsLabel));
        }

        public override void OnUnload()
        {
            // Detaches from every contact before the base unload.
            UnregisterContactsSelectedChange();
            
            base.OnUnload();
        }
    }
}
