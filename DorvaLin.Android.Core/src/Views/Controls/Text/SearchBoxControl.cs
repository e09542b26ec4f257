/*
 * Wraps an inflated search layout (icon, edit text, clear button and input line) as a search box.
 * It keeps a bindable search term in step with the typed text, and it runs a search command either
 * on every change or on a submit action. It also shows suggestions in an attached flyout. Handlers
 * on the child views are hooked in OnAttachedToWindow and unhooked in OnDetachedFromWindow, which
 * also disposes range editing and hides suggestions. Two reentrancy flags stop the term-to-text
 * and text-to-term copies from feeding back into each other, and a third keeps clearing from
 * triggering search-as-you-type.
 */
#region

using System;
using System.Windows.Input;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Controls.List;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Layout;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Text;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Text;
using DorvaLin.Core.Framework.Common.Text.RangeEditing;
using DorvaLin.Core.Framework.Layout;
using Rect = Android.Graphics.Rect;

#endregion

namespace DorvaLin.Android.Core.Views.Controls.Text;

[Register("dorvaLin.android.core.views.controls.text.SearchBoxControl")]
public sealed class SearchBoxControl : RelativeLayout, ICrossSearchBoxControl, IInternalTextRangeEditor
{
	private ImageView _searchIconView;
	private SearchBoxControlEditText _editText;
	private ImageButton _clearSearchButton;
	private InputLineView _inputLineView;

	/// <summary>
	/// Each flag is set only inside a try/finally around a copy or a clear, so an exception cannot
	/// leave it switched on.
	/// </summary>
	private bool _copyingSearchTermToTextBox;
	private bool _copyingTextBoxToSearchTerm;
	private bool _clearingTextBox;
	private string _searchTerm;

	#region Construction

	/// <summary>
	/// This constructor does not call Initialize, so in this path the child view fields stay null;
	/// the null checks below cover that case.
	/// </summary>
	public SearchBoxControl(IntPtr javaReference, JniHandleOwnership transfer)
		: base(javaReference, transfer)
	{
	}

	public SearchBoxControl(Context context)
		: base(context)
	{
		Initialize();
	}

	public SearchBoxControl(Context context, IAttributeSet attrs)
		: base(context, attrs)
	{
		Initialize();
	}

	public SearchBoxControl(Context context, IAttributeSet attrs, int defStyleAttr)
		: base(context, attrs, defStyleAttr)
	{
		Initialize();
	}

	public SearchBoxControl(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
		: base(context, attrs, defStyleAttr, defStyleRes)
	{
		Initialize();
	}

	private void Initialize()
	{
		View.Inflate(Context, Resource.Layout.Control_SearchBox, this);
		_searchIconView = FindViewById<ImageView>(Resource.Id.searchIcon);
		_editText = FindViewById<SearchBoxControlEditText>(Resource.Id.searchEditText);
		_clearSearchButton = FindViewById<ImageButton>(Resource.Id.searchClearButton);
		_inputLineView = FindViewById<InputLineView>(Resource.Id.searchInputLine);

		// With BeforeDescendants the layout is offered focus before its children; when focus
		// passes on, OnRequestFocusInDescendants routes it to the edit text.
		DescendantFocusability = DescendantFocusability.BeforeDescendants;

		SetMinimumHeight(Context.ConvertPointsToPixels(Dimensions.SearchBoxControlHeight));
	}

	#endregion

	#region Events

	protected override void OnAttachedToWindow()
	{
		base.OnAttachedToWindow();

		if (_editText != null)
		{
			_editText.EditorAction += OnEditTextEditorAction;
			_editText.TextChanged += OnEditTextChanged;
			_editText.FocusChange += OnEditTextFocusChange;
			_editText.SelectionChange += OnEditTextSelectionChange;
		}

		if (_clearSearchButton != null)
		{
			_clearSearchButton.Click += OnClearSearchButtonClick;
		}

		// Rebuilds range editing and re-hooks suggestions because detaching tore both down;
		// passing the current Suggestions as the old value unhooks it first, so the handler is
		// never added twice.
		UpdateRangeEditing();
		UpdateSuggestions(Suggestions);
		UpdateClearSearchButtonVisibility();
	}

	protected override void OnDetachedFromWindow()
	{
		if (_editText != null)
		{
			_editText.EditorAction -= OnEditTextEditorAction;
			_editText.TextChanged -= OnEditTextChanged;
			_editText.FocusChange -= OnEditTextFocusChange;
			_editText.SelectionChange -= OnEditTextSelectionChange;
		}

		if (_clearSearchButton != null)
		{
			_clearSearchButton.Click -= OnClearSearchButtonClick;
		}

		DeinitializeRangeEditing();
		DeinitializeSuggestions();

		base.OnDetachedFromWindow();
	}

	private void OnEditTextEditorAction(object sender, TextView.EditorActionEventArgs eventArgs)
	{
		// Done, Search or a hardware Enter key-down all count as submit; any other action is left
		// for the edit text to handle.
		if (eventArgs.ActionId == ImeAction.Done || eventArgs.ActionId == ImeAction.Search ||
		    (eventArgs.Event is { Action: KeyEventActions.Down, KeyCode: Keycode.Enter }))
		{
			// Posting to the main looper defers the search and the focus clearing until after the
			// current editor-action callback returns.
			ActionExtensions.PostAction(Looper.MainLooper, () =>
			{
				// In search-as-you-type mode the text change has already searched, so submitting
				// only drops focus.
				if (!SearchAsYouType)
				{
					ExecuteSearchWithTextBoxText();
				}

				_editText?.ClearKeyboardFocus();
			});

			eventArgs.Handled = true;
		}
		else
		{
			eventArgs.Handled = false;
		}
	}

	private void OnEditTextChanged(object sender, TextChangedEventArgs eventArgs)
	{
		// Skipped when the text change came from the SearchTerm setter, so a term set from outside
		// is not raised back through SearchTermChanged.
		if (!_copyingSearchTermToTextBox)
		{
			try
			{
				// While this flag is set, OnSearchTermChanged ignores a binding that writes the
				// term back during the event.
				_copyingTextBoxToSearchTerm = true;
				_searchTerm = _editText?.Text ?? string.Empty;
				SearchTermChanged?.Invoke(this, EventArgs.Empty);
			}
			finally
			{
				_copyingTextBoxToSearchTerm = false;
			}
		}

		_rangeEditingCoordinator?.OnTextChanged();

		// A clear from the button suppresses this search; ClearSearchCommand runs instead once the
		// text is empty.
		if (SearchAsYouType && !_clearingTextBox)
		{
			ExecuteSearchWithTextBoxText();
		}
		UpdateClearSearchButtonVisibility();
	}

	private void OnEditTextSelectionChange(object sender, EventArgs eventArgs)
	{
		_rangeEditingCoordinator?.OnCursorPositionChanged();
	}

	private void OnEditTextFocusChange(object sender, FocusChangeEventArgs eventArgs)
	{
		if (eventArgs.HasFocus)
		{
			_inputLineView?.SwitchToFocusedState();
			_rangeEditingCoordinator?.OnFocused();
		}
		else
		{
			_inputLineView?.SwitchToNormalState();
			_rangeEditingCoordinator?.OnUnfocused();
		}
	}

	protected override bool OnRequestFocusInDescendants(int direction, Rect previouslyFocusedRect)
	{
		// Gives focus to the edit text and opens the keyboard; returning false lets the normal
		// focus search go on.
		if (_editText?.RequestFocus() is true)
		{
			_editText.ShowKeyboard();
			return true;
		}

		return false;
	}

	#endregion

	#region Search Execution

	public event EventHandler SearchTermChanged;

	private void ExecuteSearchWithTextBoxText()
	{
		// Visible is true only for ViewStates.Visible, so a box that is Gone or Invisible runs no
		// search.
		if (!Visible)
		{
			return;
		}

		var searchTerm = _editText?.Text ?? string.Empty;
		ExecuteSearchCommand?.Execute(searchTerm);
	}

	#endregion

	#region Searching

	public string SearchTerm
	{
		get => _searchTerm;
		set
		{
			_searchTerm = value;
			OnSearchTermChanged();
		}
	}

	private void OnSearchTermChanged()
	{
		// Returning here stops a term raised from typing from being written back into the box,
		// which would reset the cursor.
		if (_copyingTextBoxToSearchTerm)
		{
			return;
		}
		try
		{
			_copyingSearchTermToTextBox = true;
			var searchTerm = SearchTerm ?? string.Empty;
			if (_editText != null && !string.Equals(_editText.Text, searchTerm))
			{
				// If the box was empty, the cursor goes to the end of the new term; otherwise it
				// keeps its old spot, clamped to the new length. For example, cursor 5 with new
				// term "ab" lands at 2.
				var selectionStart = (_editText.Text?.Length ?? 0) == 0 ? searchTerm.Length : _editText.SelectionStart;
				_editText.Text = searchTerm;
				_editText.SetSelection(Math.Min(selectionStart, searchTerm.Length));
			}
		}
		finally
		{
			_copyingSearchTermToTextBox = false;
		}
		UpdateClearSearchButtonVisibility();
	}

	#endregion

	#region Clear Search Button

	public ICommand ClearSearchCommand { get; set; }

	private void OnClearSearchButtonClick(object sender, EventArgs eventArgs)
	{
		// The flag is set around the reset so OnEditTextChanged skips search-as-you-type; the
		// change still updates the term and raises SearchTermChanged.
		_clearingTextBox = true;
		try
		{
			if (_editText != null)
			{
				_editText.Text = string.Empty;
			}
		}
		finally
		{
			_clearingTextBox = false;
		}
		ClearSearchCommand?.Execute(null);
	}

	private void UpdateClearSearchButtonVisibility()
	{
		if (_clearSearchButton != null && _editText != null)
		{
			// Gone rather than Invisible, so the button takes no space while the box is empty.
			_clearSearchButton.Visibility = string.IsNullOrEmpty(_editText.Text) ? ViewStates.Gone : ViewStates.Visible;
		}
	}

	#endregion

	#region Range Editing

	/// <summary>
	/// These explicit members read straight from the edit text and fall back to false, empty or
	/// zero when it is absent.
	/// </summary>
	bool ITextRangeEditor.Focused => _editText?.IsFocused ?? false;
	string ITextRangeEditor.Text => _editText?.Text ?? string.Empty;
	int ITextRangeEditor.CursorPosition => _editText?.SelectionStart ?? 0;
	bool ITextRangeEditor.HasSelection => _editText?.HasSelection ?? false;
	public ITextRangeEditor RangeEditor => this;

	public ITextRangeEditorEventListener RangeEventListener
	{
		get => _rangeEventListener;
		set
		{
			// Setting the same listener again keeps the current coordinator; a different listener,
			// or null, rebuilds or drops it.
			if (_rangeEventListener == value)
			{
				return;
			}
			_rangeEventListener = value;
			UpdateRangeEditing();
		}
	}

	private void UpdateRangeEditing()
	{
		// The old coordinator is always disposed first, so at most one exists; a new one is made
		// only while a listener is set.
		DeinitializeRangeEditing();
		if (RangeEventListener != null)
		{
			_rangeEditingCoordinator = new TextRangeEditingCoordinator(this, RangeEventListener);
		}
	}

	void ITextRangeEditor.Insert(int position, string text)
	{
		// Insert and Delete go through the coordinator, which is null when no listener is set or
		// after detach; callers need both a listener and an attached control.
		_rangeEditingCoordinator.Insert(position, text);
	}

	void ITextRangeEditor.Delete(int position, int length)
	{
		_rangeEditingCoordinator.Delete(position, length);
	}

	/// <summary>
	/// These write the edit text directly; the resulting text and selection events still reach the
	/// coordinator through OnEditTextChanged and OnEditTextSelectionChange.
	/// </summary>
	void IInternalTextRangeEditor.SetText(string text)
	{
		if (_editText != null)
		{
			_editText.Text = text ?? string.Empty;
		}
	}

	void IInternalTextRangeEditor.SetCursorPosition(int position)
	{
		_editText?.SetSelection(position);
	}

	private void DeinitializeRangeEditing()
	{
		_rangeEditingCoordinator?.Dispose();
		_rangeEditingCoordinator = null;
	}

	private ITextRangeEditorEventListener _rangeEventListener;
	private TextRangeEditingCoordinator _rangeEditingCoordinator;

	#endregion

	#region Suggestions

	public CrossTextControlSuggestions Suggestions
	{
		get => _suggestions;
		set
		{
			var oldSuggestions = _suggestions;
			_suggestions = value;
			UpdateSuggestions(oldSuggestions);
		}
	}

	/// <summary>
	/// Unhooks the old source and closes any open flyout, then hooks the new source. The flyout
	/// reopens only if it was open before, so swapping sources keeps what the user sees.
	/// </summary>
	private void UpdateSuggestions(CrossTextControlSuggestions oldSuggestions)
	{
		if (oldSuggestions != null)
		{
			oldSuggestions.VisibilityChanged -= OnSuggestionVisibilityChanged;
		}

		var isSuggestionsFlyoutVisible = _suggestionsFlyoutToken?.Visible ?? false;
		if (isSuggestionsFlyoutVisible)
		{
			HideSuggestions();
		}

		if (Suggestions == null)
		{
			return;
		}

		Suggestions.VisibilityChanged += OnSuggestionVisibilityChanged;
		if (isSuggestionsFlyoutVisible)
		{
			ShowSuggestions();
		}
	}

	private void ShowSuggestions()
	{
		// Only a visible control opens a flyout; a suggestions object whose Visible is true does
		// not override this.
		if (Suggestions == null || Visibility != ViewStates.Visible)
		{
			return;
		}

		var suggestionsControl = new RenderableListControl<BaseViewModel>(Context)
		{
			ScrollbarFadingEnabled = false,
			ListRenderer = Suggestions.ListRenderer,
			ScrollHandler = Suggestions.ScrollHandler,
			Items = Suggestions.Items,
			ItemSelectedCommand = new SimpleCommand<BaseViewModel>(item =>
			{
				Suggestions.ItemSelectedCommand?.Execute(item);
			}),
			ItemHighlightingEnabled = true
		};

		int suggestionsMaxHeight;
		// Height comes from the per-item estimate only when a positive item cap is set and the
		// renderer supplies an item height; otherwise a fixed default in points is converted to
		// pixels.
		if (Suggestions.MaxItemsToDisplay.HasValue && Suggestions.MaxItemsToDisplay.Value > 0 &&
		    Suggestions.ListRenderer.EstimatedItemHeight.HasValue)
		{
			suggestionsMaxHeight = suggestionsControl.EstimateHeight(Suggestions.MaxItemsToDisplay.Value);
		}
		else
		{
			suggestionsMaxHeight = Context.ConvertPointsToPixels(Dimensions.SearchBoxSuggestionDefaultMaxHeight);
		}

		// When the flyout view leaves the window, this handler drops the list's references to the
		// suggestion renderer, scroll handler and command, then unhooks itself.
		suggestionsControl.ViewDetachedFromWindow += OnSuggestionsControlDetachedFromWindow;
		_suggestionsFlyoutToken = FlyoutOverlayView.ShowAttachedFlyout(suggestionsControl, this, suggestionsMaxHeight);
	}

	private void HideSuggestions()
	{
		_suggestionsFlyoutToken?.Hide();
		_suggestionsFlyoutToken = null;
	}

	private void OnSuggestionVisibilityChanged(object sender, EventArgs eventArgs)
	{
		if (Suggestions?.Visible ?? false)
		{
			ShowSuggestions();
		}
		else
		{
			HideSuggestions();
		}
	}

	private void OnSuggestionsControlDetachedFromWindow(object sender, EventArgs eventArgs)
	{
		if (sender is not RenderableListControl<BaseViewModel> suggestionsControl)
		{
			return;
		}
		suggestionsControl.ListRenderer = null;
		suggestionsControl.ScrollHandler = null;
		suggestionsControl.ItemSelectedCommand = null;
		suggestionsControl.ViewDetachedFromWindow -= OnSuggestionsControlDetachedFromWindow;
	}

	private void DeinitializeSuggestions()
	{
		// Called on detach; unlike UpdateSuggestions it does not resubscribe, so
		// OnAttachedToWindow must hook suggestions again.
		HideSuggestions();
		if (Suggestions != null)
		{
			Suggestions.VisibilityChanged -= OnSuggestionVisibilityChanged;
		}
	}

	private FlyoutToken _suggestionsFlyoutToken;
	private CrossTextControlSuggestions _suggestions;

	#endregion

	#region Accessibility

	public bool Visible
	{
		get => Visibility == ViewStates.Visible;
		// Hiding uses Gone, so a hidden box takes no layout space and ExecuteSearchWithTextBoxText
		// stops searching.
		set => Visibility = value ? ViewStates.Visible : ViewStates.Gone;
	}

	public string Placeholder
	{
		get => _editText.Hint;
		set => _editText.Hint = value;
	}

	public bool SearchIconVisible
	{
		get => _searchIconView.Visibility == ViewStates.Visible;
		set => _searchIconView.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
	}

	public bool SearchAsYouType { get; set; }

	public ICommand<string> ExecuteSearchCommand { get; set; }

	#endregion

	/// <summary>
	/// An edit text whose only addition is a SelectionChange event, raised after each base
	/// selection change. That event feeds cursor moves to the range-editing coordinator.
	/// </summary>
	[Register("dorvaLin.android.core.views.controls.text.SearchBoxControlEditText")]
	public class SearchBoxControlEditText : AppCompatEditText
	{
		protected SearchBoxControlEditText(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public SearchBoxControlEditText(Context context)
			: base(context)
		{
		}

		public SearchBoxControlEditText(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public SearchBoxControlEditText(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}

		public event EventHandler SelectionChange;

		protected override void OnSelectionChanged(int selStart, int selEnd)
		{
			base.OnSelectionChanged(selStart, selEnd);
			SelectionChange?.Invoke(this, EventArgs.Empty);
		}
	}
}
