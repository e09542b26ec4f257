/*
 * Backs a tag picker that loads the full tag list once when a context is applied. It shows that
 * list as two parallel lists: items in Tags, and their checked state at the same index in
 * Selections. Typing into SearchTerm defers a filter over the loaded tags, and a term that equals
 * no shown tag becomes a first-place new-tag item. Tapping an item either adopts that new tag or
 * flips its selection, and _selectedTags is the case-insensitive record that SelectedTags reports
 * sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Widget;
using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Tags
{
    public class TagSelectorViewModel : WidgetViewModel
    {
        private const int MINIMUM_LETTERS_BEFORE_SEARCH = 1;
        private const int DELAY_SEARCH_MSECS = 250;
        /// <summary>
        /// Every tag that can be listed: the loader's results, plus selected tags the loader
        /// lacked, plus tags added as new. Searches filter this list.
        /// </summary>
        private readonly List<string> _allTags = new List<string>();
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IDelayedExecutor _searchExecutor;
        private readonly bool _isSmart;
        private readonly Func<Task<IReadOnlyCollection<string>>> _tagLoader;
        private readonly HashSet<string> _selectedTags;

        public IReadOnlyList<TagSelectorItemViewModel> Tags
        {
            get => _tags;
            private set
            {
                _tags = value;
                OnPropertyChanged(nameof(Tags));
            }
        }

        /// <summary>
        /// Parallel to Tags, so Selections[i] is the state of Tags[i]. UpdateItems rebuilds both
        /// together, while ToggleItem replaces only this list.
        /// </summary>
        public IReadOnlyList<bool> Selections
        {
            get => _selections;
            private set
            {
                _selections = value;
                OnPropertyChanged(nameof(Selections));
            }
        }

        public IEnumerable<string> SelectedTags
        {
            get => _selectedTags.OrderBy(tag => tag, StringComparer.OrdinalIgnoreCase);
        }

        public string SearchPlaceHolderText => Strings.TableSearchButtonCaption;

        public string SearchTerm
        {
            get => _searchTerm;
            set
            {
                // Strips whitespace, backslashes, commas and apostrophes, so "my tag, x" becomes
                // "mytagx", and null becomes empty. The equality check runs on the cleaned value,
                // so typing only a stripped character changes nothing.
                value = Regex.Replace(value ?? string.Empty, @"[\s\\,']+", "");
                if (_searchTerm == value)
                {
                    return;
                }

                _searchTerm = value;

                // An empty term cancels the pending delayed search and shows the full list at
                // once. Any other term hands the filter to the delayed executor with the 250 ms
                // delay.
                if (string.IsNullOrEmpty(_searchTerm))
                {
                    _searchExecutor.Cancel();
                    UpdateItems(_allTags);
                }
                else
                {
                    _searchExecutor.ExecuteDelayed();
                }

                OnPropertyChanged(nameof(SearchTerm));
            }
        }

        public ICommand TagSelectedCommand
        {
            get
            {
                return new SimpleCommand<TagSelectorItemViewModel>(TagSelected);
            }
        }

        public ICommand ClearSearchCommand
        {
            get
            {
                return new SimpleCommand(ClearSearch);
            }
        }

        private IReadOnlyList<TagSelectorItemViewModel> _tags = Array.Empty<TagSelectorItemViewModel>();

        private IReadOnlyList<bool> _selections = Array.Empty<bool>();

        private string _searchTerm = string.Empty;

        public TagSelectorViewModel(IDelayedExecutorFactory delayedExecutorFactory, IMainThreadDispatcher mainThreadDispatcher, bool isSmart, Func<Task<IReadOnlyCollection<string>>> tagLoader, IEnumerable<string> selectedTags)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _isSmart = isSmart;
            _tagLoader = tagLoader;
            _searchExecutor = delayedExecutorFactory.CreateDelayedExecutor(ExecuteSearchAsync, DELAY_SEARCH_MSECS);
            // Case-insensitive set, so "Red" and "red" count as one selected tag; a null selection
            // starts empty.
            _selectedTags = new HashSet<string>(selectedTags ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
        }

        public override async Task ApplyContext(IContext context)
        {
            await LoadAllTagsAsync();

            UpdateItems(_allTags);

            await base.ApplyContext(context);
        }

        private async Task LoadAllTagsAsync()
        {
            try
            {
                await ExecuteWithProgressAsync(async () =>
                {
                    IReadOnlyCollection<string> tags = await _tagLoader();
                    _allTags.AddRange(tags);
                    // Appends selected tags the loader did not return, comparing without case:
                    // loaded ["Red"] with selected {"red", "Blue"} adds only "Blue".
                    _allTags.AddRange(_selectedTags.Where(tag => !_allTags.Contains(tag, StringComparer.OrdinalIgnoreCase)));
                });
            }
            catch (BackendException)
            {
                // there are cases (e.g. ROW-3257-Smart case or partial smart matters), where no tags are fetchable - but we should not prevent
                // the user from seeing existing tags even in these cases
                _allTags.AddRange(_selectedTags);
            }
        }

        /// <summary>
        /// Rebuilds both lists from displayedTags in a fixed order: an optional new-tag item, then
        /// selected tags, then unselected ones. Each of the two groups is sorted by the default
        /// string ordering.
        /// </summary>
        private void UpdateItems(IReadOnlyList<string> displayedTags)
        {
            List<TagSelectorItemViewModel> tagList = new List<TagSelectorItemViewModel>();
            List<bool> selectionList = new List<bool>();

            var newTagSuffix = _isSmart ? Strings.SmartTagsNewTagSuffix : Strings.NewTagPostfix;

            void AddTagToCollections(string tag, bool selected, bool isNewTag = false)
            {
                tagList.Add(new TagSelectorItemViewModel(tag, newTagSuffix, isNewTag));
                selectionList.Add(selected);
            }

            void AddTagsToCollection(IEnumerable<string> tags, bool selected)
            {
                foreach (string tag in tags.OrderBy(tag => tag))
                {
                    AddTagToCollections(tag, selected);
                }
            }

            // Offers the typed term as a new tag only if no displayed tag equals it ignoring case.
            // Term "urg" with ["Urgent"] adds a "urg" item first, while term "urgent" adds none.
            if (!string.IsNullOrEmpty(_searchTerm) && !displayedTags.Any(tag => tag.Equals(_searchTerm, StringComparison.OrdinalIgnoreCase)))
            {
                AddTagToCollections(_searchTerm, false, true);
            }
            // Splits by membership in the case-insensitive selection set, so selected tags are
            // listed above unselected ones.
            displayedTags.Bucketize(tag => _selectedTags.Contains(tag), out IEnumerable<string> selectedTags, out IEnumerable<string> unselectedTags);

            AddTagsToCollection(selectedTags, true);
            AddTagsToCollection(unselectedTags, false);

            // Dispatch on main thread because assigning new collection to Tags triggers PropertyChanged (which causes an exception if raised from background thread)
            _mainThreadDispatcher.Invoke(() =>
            {
                Tags = tagList;
                Selections = selectionList.ToArray();
            });
        }

        private void TagSelected(TagSelectorItemViewModel tagSelectorItemViewModel)
        {
            if (tagSelectorItemViewModel == null)
            {
                return;
            }

            if (tagSelectorItemViewModel.IsNewTag)
            {
                AddNewTag(tagSelectorItemViewModel);
            }
            else
            {
                ToggleItem(tagSelectorItemViewModel);
            }
        }

        private void AddNewTag(TagSelectorItemViewModel suggestionItemViewModel)
        {
            // The new tag goes into both collections. Clearing the search, which was non-empty for
            // a new-tag item to exist, then runs UpdateItems over _allTags, so the tag reappears
            // in the selected group.
            _selectedTags.Add(suggestionItemViewModel.Tag);
            _allTags.Add(suggestionItemViewModel.Tag);

            ClearSearch();
        }

        private void ToggleItem(TagSelectorItemViewModel suggestionItemViewModel)
        {
            // Looks up the item's position in the current Tags list; an item not found there is
            // ignored.
            int index = Tags.ToList().IndexOf(suggestionItemViewModel);
            if (index < 0)
            {
                return;
            }

            bool selected = !_selections[index];
            // Copies Selections with one flipped entry and assigns the copy, so the setter raises
            // PropertyChanged; the Tags list itself is left untouched.
            var newSelections = new List<bool>(_selections) { [index] = selected };

            if (selected)
            {
                _selectedTags.Add(suggestionItemViewModel.Tag);
            }
            else
            {
                _selectedTags.Remove(suggestionItemViewModel.Tag);
            }

            Selections = newSelections;
        }

        private Task ExecuteSearchAsync(CancellationToken cancellationToken)
        {
            // Uses the term current when the delayed search runs, not the term from when the delay
            // started.
            var searchTerm = new SearchTermMatcher(SearchTerm);
            var result = _allTags.Where(vm => MatchSearchTerm(vm, searchTerm)).ToList();

            UpdateItems(result);
            return Task.CompletedTask;
        }

        private bool MatchSearchTerm(string tag, SearchTermMatcher searchTermMatcher)
        {
            // Blank or too-short terms match every tag; with MINIMUM_LETTERS_BEFORE_SEARCH at 1,
            // only an empty term qualifies.
            if (string.IsNullOrWhiteSpace(SearchTerm) || SearchTerm.Length < MINIMUM_LETTERS_BEFORE_SEARCH)
            {
                return true;
            }
            return searchTermMatcher.DoesMatchSearchTerm(tag);
        }

        private void ClearSearch()
        {
            SearchTerm = string.Empty;
        }
    }
}
