/*
 * Popup widget for choosing tags. It loads the backend's tag list, filters it by a search term
 * after a short delay, and lets the user toggle tags or add a new one. The result goes back
 * through an apply callback. Callers reset it with Initialize, then call SetInitalTags and
 * SetApplyAction before showing it; ApplyContext then loads the tags. Tags and Selections are
 * parallel: the item at position i in Tags has its checked state in Selections[i], and
 * _selectedTags is kept in step as the list of chosen tag strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Util;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;


namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public partial class TagSelectorViewModel : WidgetViewModel
    {
        private ObservableCollection<TagSelectorItemViewModel> _tags = new ObservableCollection<TagSelectorItemViewModel>();
        private const int MINIMUM_LETTERS_BEFORE_SEARCH = 1;
        private const int DELAY_SEARCH_MSECS = 250;
        /// <summary>
        /// Holds the list reference given to SetInitalTags, not a copy, so toggles and new tags
        /// change that caller's list directly.
        /// </summary>
        private List<string> _selectedTags = new List<string>();
        private TagList _fullTagList = new TagList();
        private bool[] _selections;
        private string _searchTerm;
        private readonly IBackend _backend;
        private readonly IDelayedExecutor _doSearch;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private Action<List<string>> _applyAction;

        public ICommand ApplyCommand
        {
            get
            {
                return new SimpleCommand(Apply);
            }
        }

        public ObservableCollection<TagSelectorItemViewModel> Tags
        {
            get
            {
                return _tags;
            }
            protected set
            {
                _tags = value;
                OnPropertyChanged("Tags");
            }
        }

        public bool[] Selections
        {
            get
            {
                return _selections;
            }
            private set
            {
                _selections = value;
                OnPropertyChanged("Selections");
            }
        }

        public ICommand TagSelectedCommand { get; }

        public string SearchPlaceHolderText => Strings.TableSearchButtonCaption;

        public string SearchTerm
        {
            get
            {
                return _searchTerm;
            }
            set
            {
                if (_searchTerm == value)
                {
                    return;
                }

                // All whitespace is removed, not just trimmed, so typing "my tag" stores "mytag"
                // as the term.
                _searchTerm = System.Text.RegularExpressions.Regex.Replace(value, @"\s+", "");
                // Every accepted change schedules DoSearch through the delayed executor, which was
                // created with a 250 ms delay.
                _doSearch.ExecuteDelayed();
                OnPropertyChanged("SearchTerm");
            }
        }

        public ICommand ClearSearchCommand
        {
            get
            {
                return new SimpleCommand(ClearSearch);
            }
        }

        public TagSelectorViewModel(IBackend backend,
            IDelayedExecutorFactory delayedExecutorFactory,
            IMainThreadDispatcher mainThreadDispatcher) : base()
        {
            _backend = backend;
            _mainThreadDispatcher = mainThreadDispatcher;
            TagSelectedCommand = new SimpleCommand<TagSelectorItemViewModel>(TagSelected);
            _doSearch = delayedExecutorFactory.CreateDelayedExecutor(DoSearch, DELAY_SEARCH_MSECS);
        }

        public override async Task ApplyContext(IContext context)
        {
            try
            {
                // Loading runs inside the base progress wrapper; a successful fetch replaces the
                // whole list, while a BackendException keeps the previous list.
                await base.ExecuteWithProgressAsync(async () =>
                {
                    var tagList = await _backend.GetTags();
                    _fullTagList = tagList;
                });
            }
            catch (BackendException)
            {
                // When the backend fails, the already selected tags are still added, so the user
                // can see and deselect them.
                _fullTagList.AddRange(_selectedTags);
            }

            // Adds selected tags the backend did not return, so current selections are always
            // listed. After the catch path this adds nothing, because those tags are already
            // present.
            _fullTagList.AddRange(_selectedTags.Where(tag => !_fullTagList.Contains(tag)));
            InitializeItems(_fullTagList, _selectedTags);
            await base.ApplyContext(context);
        }

        private void AddNewTagCandidate(string tag, List<bool> selectionList)
        {
            AddTag(tag, selectionList, false, true);
        }

        private void AddTag(string tag, List<bool> selectionList, bool selected, bool isNewTag = false)
        {
            // The new item's index equals its position in Tags, and selectionList gets a bool at
            // that same position, so ToggleItem(index) can address both.
            var index = Tags.Count;
            var suggestionItemViewModel = new TagSelectorItemViewModel(tag, index, isNewTag);
            Tags.Add(suggestionItemViewModel);
            selectionList.Add(selected);
        }

        private void TagSelected(TagSelectorItemViewModel tagSelectorItemViewModel)
        {
            if (tagSelectorItemViewModel.IsNewTag)
            {
                AddNewTag(tagSelectorItemViewModel);
                return;
            }
            ToggleItem(tagSelectorItemViewModel);
        }

        private void AddNewTag(TagSelectorItemViewModel suggestionItemViewModel)
        {
            // A new tag is selected at once and joins the full list, so later searches still find
            // it after the search is cleared.
            _selectedTags.Add(suggestionItemViewModel.Tag);
            _fullTagList.Add(suggestionItemViewModel.Tag);
            InitializeItems(_fullTagList, _selectedTags);

            ClearSearch();
        }

        private void ToggleItem(TagSelectorItemViewModel suggestionItemViewModel)
        {
            // Flips the bool at the item's Index in Selections, then adds or removes the tag in
            // _selectedTags to match.
            ToggleItem(suggestionItemViewModel.Index);
            if (_selectedTags.Contains(suggestionItemViewModel.Tag))
            {
                _selectedTags.Remove(suggestionItemViewModel.Tag);
            }
            else
            {
                _selectedTags.Add(suggestionItemViewModel.Tag);
            }
            // Changing one array element does not go through the Selections setter, so the change
            // notification is raised by hand.
            OnPropertyChanged("Selections");
        }

        private void ToggleItem(int index)
        {
            Selections[index] = !Selections[index];
        }

        private void Apply()
        {
            // Passes _selectedTags to the callback, then dismisses the owning form if there is
            // one.
            _applyAction.Invoke(_selectedTags);
            OwnerForm?.DismissAsync();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Sets the backing field instead of SearchTerm, so resetting does not start a delayed
            // search.
            _searchTerm = string.Empty;
            Selections = new bool[0];
            _tags.Clear();
        }

        public virtual void SetInitalTags(List<string> initalTags)
        {
            _selectedTags = initalTags;
        }

        public virtual void SetApplyAction(Action<List<string>> applyAction)
        {
            _applyAction = applyAction;
        }

        private Task DoSearch(System.Threading.CancellationToken cancellationToken)
        {
            var searchTermMatcher = new SearchTermMatcher(SearchTerm);
            // Filters the full list, not the current view, so narrowing and widening the term both
            // work from every known tag.
            var filteredList = _fullTagList.Where(vm => MatchSearchTerm(vm, searchTermMatcher)).ToList();
            // The items are rebuilt through the main thread dispatcher, so the bound Tags and
            // Selections change on the main thread.
            _mainThreadDispatcher.Invoke(() =>
            {
                InitializeItems(filteredList, _selectedTags);
            });

            return Task.FromResult(0);
        }

        private bool MatchSearchTerm(string tag, SearchTermMatcher searchTermMatcher)
        {
            // An empty term, or one shorter than MINIMUM_LETTERS_BEFORE_SEARCH (1), matches every
            // tag.
            if (string.IsNullOrWhiteSpace(SearchTerm) ||
                SearchTerm.Length < MINIMUM_LETTERS_BEFORE_SEARCH)
            {
                return true;
            }
            return searchTermMatcher.DoesMatchSearchTerm(tag);
        }

        protected virtual void ClearSearch()
        {
            // Goes through the setter, so a delayed search with an empty term brings back the full
            // list; if the term is already empty, the setter returns early and nothing runs.
            SearchTerm = string.Empty;
        }
    }
}
