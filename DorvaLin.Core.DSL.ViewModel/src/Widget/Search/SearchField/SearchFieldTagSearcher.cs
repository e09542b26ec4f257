/*
 * Drives tag autocompletion inside a search field. The editor listener reports the tag term being
 * typed, which starts a paged, cancellable repository search whose results fill a suggestion list,
 * and further pages load when the scroll handler raises its boundary event. Choosing a suggestion,
 * or finishing a term whose text equals a suggestion title, deletes the typed range and passes the
 * remaining text plus the enlarged tag set to the search delegate. The searched-tag viewer is
 * rebuilt whenever the context item's criteria change, and removing a tag there calls the delegate
 * without that tag. State shared across calls is the edited-term tuple, the current loader with
 * its cancellation source, and the accumulated suggestion list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Widget.Tags;
using DorvaLin.Core.Framework.Common.Controls.Text;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Text.RangeEditing;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.SearchField
{
	public class SearchFieldTagSearcher : IDisposable
	{
		/// <summary>
		/// Five suggestions are shown at once, repository pages hold ten tags, and the threshold
		/// goes to the scroll handler together with the current suggestion count.
		/// </summary>
		private const int SUGGESTIONS_DISPLAY_COUNT = 5;
		private const int SUGGESTIONS_PAGE_SIZE = 10;
		private const int SUGGESTIONS_PAGING_THRESHOLD = 2;

		private readonly ICoreTagRepository _coreTagRepository;
		private readonly ISystemServices _systemServices;
		private readonly IImageProviders _imageProviders;
		private readonly IMassDataContextItemWithSearch _contextItem;
		private readonly Action<string, IReadOnlyCollection<ICoreSmartTag>> _searchDelegate;
		private readonly SearchFieldSearchedTagViewerViewModel _searchedTagViewerViewModel;
		private readonly PagingScrollHandler _scrollHandler;

		/// <summary>
		/// Null while no tag term is being edited; the editor and the start and end indices are
		/// kept so a chosen suggestion can delete exactly the typed range.
		/// </summary>
		private (ITextRangeEditor editor, string tagSearchTerm, int startIndex, int endIndex)? _editingTag;
		private FilteringPagedLoader<ICoreSmartTag> _loader;
		private CancellationTokenSource _loaderCancellationTokenSource;
		/// <summary>
		/// Grows page by page for one search term and is emptied when the term changes or is reset.
		/// </summary>
		private readonly List<TagViewModel> _currentTagSuggestions = new List<TagViewModel>();

		public ITagViewerViewModel SearchedTags => _searchedTagViewerViewModel;
		public IScrollHandler ScrollHandler => _scrollHandler;

		public ITextRangeEditorEventListener RangeEventListener { get; }

		public CrossTextControlSuggestions Suggestions { get; }

		public IProgressTracker ProgressTracker { get; }

		public SearchFieldTagSearcher(
			ICoreTagRepository coreTagRepository, 
			ISystemServices systemServices, 
			IImageProviders imageProviders, 
			IMassDataContextItemWithSearch contextItem, 
			Action<string, IReadOnlyCollection<ICoreSmartTag>> searchDelegate
		)
		{
			_coreTagRepository = coreTagRepository;
			_systemServices = systemServices;
			_imageProviders = imageProviders;
			_contextItem = contextItem;
			_searchDelegate = searchDelegate;

			ProgressTracker = new ProgressTracker();

			_searchedTagViewerViewModel = new SearchFieldSearchedTagViewerViewModel(OnSearchedTagRemoved);
			// Suggestions is only assigned further down, so the count callback reads it with a
			// null check and yields 0 until then.
			_scrollHandler = new PagingScrollHandler(SUGGESTIONS_PAGING_THRESHOLD, () => Suggestions?.Items.Count ?? 0);

			_scrollHandler.BoundaryReached += OnTagSuggestionBoundaryReached;
			RangeEventListener = new SearchFieldEditorEventListener(OnTagSearchTermChanged, OnTagSearchTermFinished, OnTagSearchTermReset);

			Suggestions = new CrossTextControlSuggestions(
				new SearchFieldTagSuggestionsListRenderer(), _scrollHandler, SUGGESTIONS_DISPLAY_COUNT, ProgressTracker
			) { Visible = false };

			// Fills the viewer from the current criteria before any change notification can
			// arrive.
			UpdateSearchedTags();

			_contextItem.SearchCriteriaChanged += OnContextItemSearchCriteriaChanged;
		}

		private void OnContextItemSearchCriteriaChanged(object sender, EventArgs eventArgs)
		{
			UpdateSearchedTags();
		}

		private TagViewModel CreateTagViewModel(ICoreSmartTag coreSmartTag)
		{
			return new TagViewModel(_systemServices, _imageProviders, coreSmartTag);
		}

		private void OnSearchedTagRemoved(TagViewModel tagViewModel)
		{
			// Null view models and tags that are not core tags are ignored.
			if (!(tagViewModel?.Tag is ICoreSmartTag coreTag))
			{
				return;
			}

			// Except drops the removed tag and collapses duplicates; for searched tags {A, B},
			// removing B searches with {A} and the unchanged term.
			var tags = _contextItem.SearchedTags.Except(coreTag.Yield()).ToArray();
			_searchDelegate(_contextItem.SearchTerm, tags);
		}

		private void UpdateSearchedTags()
		{
			_searchedTagViewerViewModel.SetSearchedTags(_contextItem.SearchedTags.Select(CreateTagViewModel));
		}

		private void OnTagSearchTermChanged(ITextRangeEditor editor, string tag, int startIndex, int endIndex)
		{
			ExecuteTagSuggestionSearchAsync(editor, tag, startIndex, endIndex).Forget();
		}

		private void OnTagSearchTermFinished(ITextRangeEditor editor, string tagSearchTerm, out bool tagAddedToSearch)
		{
			// Only suggestions already loaded are checked, using a case-insensitive exact title
			// match, so typing "red" matches "Red" but not "Reddish".
			var tagSuggestion = _currentTagSuggestions?.FirstOrDefault(suggestion =>
				suggestion.Title.Equals(tagSearchTerm, StringComparison.CurrentCultureIgnoreCase)
			);
			tagAddedToSearch = tagSuggestion != null;

			if (tagSuggestion is { })
			{
				OnTagSuggestionSelected(tagSuggestion);
			}
		}

		private void OnTagSearchTermReset()
		{
			_editingTag = null;
			Suggestions.Visible = false;
			_currentTagSuggestions.Clear();
		}

		private async Task ExecuteTagSuggestionSearchAsync(ITextRangeEditor editor, string tagSearchTerm, int startIndex, int endIndex)
		{
			// Ordinal comparison of terms; when the term is unchanged, for example after a caret
			// move, the cached suggestions are shown again without reloading.
			var searchTermChanged = !_editingTag.HasValue || !string.Equals(_editingTag.Value.Item2, tagSearchTerm);
			_editingTag = (editor, tagSearchTerm, startIndex, endIndex);

			if (_loader == null || searchTermChanged)
			{
				ResetTagSuggestions();
				await ProgressTracker.ExecuteAsync(LoadNextTagSuggestionPageAsync);
			}
			else
			{
				DisplayTagSuggestions(_currentTagSuggestions);
			}
		}

		private void ResetTagSuggestions()
		{
			_currentTagSuggestions.Clear();
			// Cancelling the previous source makes a still-running load end in
			// OperationCanceledException, so its stale page is never added.
			_loaderCancellationTokenSource?.Cancel();
			_loaderCancellationTokenSource = new CancellationTokenSource();
			// The loader drops tags already in the search via IsTagIncludedInSuggestions.
			_loader = new FilteringPagedLoader<ICoreSmartTag>(SUGGESTIONS_PAGE_SIZE, LoadTagSuggestionPageAsync, IsTagIncludedInSuggestions);
		}

		public async Task LoadNextTagSuggestionPageAsync()
		{
			IReadOnlyCollection<ICoreSmartTag> tags;
			try
			{
				tags = _loader != null
					? await _loader.LoadNextAsync(_loaderCancellationTokenSource.Token)
					: Array.Empty<ICoreSmartTag>();
			}
			catch (OperationCanceledException)
			{
				// A cancelled load returns without touching the list that the newer search owns.
				return;
			}

			if (tags.Any())
			{
				_currentTagSuggestions.AddRange(tags.Select(CreateTagViewModel));
				DisplayTagSuggestions(_currentTagSuggestions);
			}
			else
			{
				// An empty page hides the list only when no earlier pages produced suggestions.
				Suggestions.Visible = _currentTagSuggestions.Any();
			}
		}

		public bool TrySelectFirstTagSuggestion()
		{
			// fall back to first tag suggestion
			var suggestion = _currentTagSuggestions?.FirstOrDefault();
			if (suggestion == null)
			{
				return false;
			}

			OnTagSuggestionSelected(suggestion);
			return true;
		}

		private async Task<IReadOnlyCollection<ICoreSmartTag>> LoadTagSuggestionPageAsync(int page, int pageSize, CancellationToken cancellationToken)
		{
			try
			{
				// The term is wrapped in wildcards, so "ab" becomes "*ab*", and a null or empty
				// term searches "*".
				var searchQuery = string.IsNullOrEmpty(_editingTag?.tagSearchTerm) ? "*" : "*" + _editingTag.Value.tagSearchTerm + "*";

				return await _coreTagRepository.SearchTagsAsync(
					searchQuery, page, pageSize, cancellationToken
				);
			}
			catch
			{
				// Any repository failure returns an empty page, which the caller treats like the
				// end of the results.
				return Array.Empty<ICoreSmartTag>();
			}
		}

		private bool IsTagIncludedInSuggestions(ICoreSmartTag tag)
		{
			return !_contextItem.SearchedTags.Contains(tag);
		}

		private void DisplayTagSuggestions(IEnumerable<TagViewModel> tagViewModels)
		{
			Suggestions.SetItems(tagViewModels, OnTagSuggestionSelected);
			// An empty item list hides the suggestion popup.
			Suggestions.Visible = Suggestions.Items.Any();
		}

		private void OnTagSuggestionSelected(TagViewModel tagViewModel)
		{
			// Without an edited range there is no typed text to replace, so selection does
			// nothing.
			if (!(tagViewModel.Tag is ICoreSmartTag tag) || _editingTag == null)
			{
				return;
			}

			var (editor, _, startIndex, endIndex) = _editingTag.Value;
			// The length is end minus start; a term spanning indices 4 to 7 deletes three
			// characters.
			editor.Delete(startIndex, endIndex - startIndex);

			// Union adds the tag without duplicating it, and editor.Text is read after the
			// deletion so the free-text term excludes the typed tag.
			var tags = _contextItem.SearchedTags.Union(tag.Yield()).ToArray();
			_searchDelegate(editor.Text, tags);
		}

		private void OnTagSuggestionBoundaryReached(object sender, EventArgs eventArgs)
		{
			// Runs without awaiting, tracked by ProgressTracker like the first page.
			ProgressTracker.ExecuteAsync(LoadNextTagSuggestionPageAsync).Forget();
		}

		public void Dispose()
		{
			// Unsubscribing keeps the longer-lived context item from calling back into this
			// instance after disposal.
			_contextItem.SearchCriteriaChanged -= OnContextItemSearchCriteriaChanged;

			_scrollHandler?.Dispose();
			Suggestions?.Dispose();
		}
	}
}
