/*
 * Builds a search field from an inflated layout holding a text box, a clear button, a start button
 * and an underline view. It raises ShouldSearch when the user asks to search. Child event handlers
 * are attached in OnAttachedToWindow and removed in OnDetachedFromWindow, so input is handled only
 * while attached. The clear button is visible only while the text is non-empty, and this is
 * rechecked on attach, on each text change and on focus gain. Focus requested for this layout is
 * redirected to the text box, which also opens the keyboard.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using DorvaLin.Android.Core.Util;

namespace DorvaLin.Android.Core.Views.Custom
{
    [Register("dorvaLin.android.core.views.custom.SearchEditText")]
    public class SearchEditText : RelativeLayout
    {
        private InputLineView _inputLineView;

        public ImageButton ClearSearchButton { get; private set; }
        public ImageButton StartSearchButton { get; private set; }
        public EditText EditText { get; private set; }

        public event EventHandler ShouldSearch;

        public SearchEditText(Context context) : base(context) { Init(); }
        public SearchEditText(Context context, IAttributeSet attrs) : base(context, attrs) { Init(); }
        public SearchEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Init(); }

        private void Init()
        {
            // Inflate attaches the layout to this view; the FindViewById calls below depend on ids
            // in that layout.
            Inflate(Context, Resource.Layout.Widget_Other_SearchEditText, this);

            EditText = FindViewById<EditText>(Resource.Id.searchText);
            ClearSearchButton = FindViewById<ImageButton>(Resource.Id.clearSearchButton);
            // Hidden at first; UpdateClearSearchButtonVisibility decides afterwards.
            ClearSearchButton.Visibility = ViewStates.Gone;
            StartSearchButton = FindViewById<ImageButton>(Resource.Id.startSearchButton);
            _inputLineView = FindViewById<InputLineView>(Resource.Id.InputLine);

            Focusable = true;
            FocusableInTouchMode = true;
            // The layout is focusable itself but offers focus to its children first, which routes
            // focus requests through OnRequestFocusInDescendants.
            DescendantFocusability = DescendantFocusability.AfterDescendants;
        }

        private void StartSearchButtonClick(object sender, EventArgs e)
        {
            EditText.ClearKeyboardFocus();
            // The sender is the button here, but the EditText when the search comes from the
            // keyboard; the args are always null.
            ShouldSearch?.Invoke(sender, null);
        }

        private void ClearSearchButtonClick(object sender, EventArgs e)
        {
            // Assigning text raises TextChanged, which hides the clear button again.
            EditText.Text = string.Empty;
        }

        private void EditTextOnFocusChange(object sender, FocusChangeEventArgs eventArgs)
        {
            if (eventArgs.HasFocus)
            {
                SwitchLineToFocused();
                // Visibility is refreshed only on focus gain; losing focus leaves the button as it
                // is.
                UpdateClearSearchButtonVisibility();
            }
            else
            {
                SwitchLineToUnfocused();
            }
        }

        protected override bool OnRequestFocusInDescendants(int direction, Rect previouslyFocusedRect)
        {
            // Returns false when EditText is null or refuses focus, leaving the focusable layout
            // itself to take focus.
            var result = EditText?.RequestFocus() ?? false;

            if (result)
            {
                EditText.ShowKeyboard();
            }

            return result;
        }

        private void SwitchLineToFocused()
        {
            _inputLineView.SwitchToFocusedState();
        }

        private void SwitchLineToUnfocused()
        {
            _inputLineView.SwitchToNormalState();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Subscribed here and removed on detach, so a detach and reattach does not double the
            // handlers.
            if (EditText != null)
            {
                EditText.EditorAction += EditTextOnEditorAction;
                EditText.TextChanged += EditTextOnTextChange;
                EditText.FocusChange += EditTextOnFocusChange;
            }

            if (ClearSearchButton != null)
            {
                ClearSearchButton.Click += ClearSearchButtonClick;
            }

            if (StartSearchButton != null)
            {
                StartSearchButton.Click += StartSearchButtonClick;
            }

            // Brings the button in line with any text set while detached, when TextChanged was not
            // being handled.
            UpdateClearSearchButtonVisibility();
        }

        protected override void OnDetachedFromWindow()
        {
            if (EditText != null)
            {
                EditText.EditorAction -= EditTextOnEditorAction;
                EditText.TextChanged -= EditTextOnTextChange;
                EditText.FocusChange -= EditTextOnFocusChange;
            }

            if (ClearSearchButton != null)
            {
                ClearSearchButton.Click -= ClearSearchButtonClick;
            }

            if (StartSearchButton != null)
            {
                StartSearchButton.Click -= StartSearchButtonClick;
            }

            base.OnDetachedFromWindow();
        }

        private void EditTextOnEditorAction(object sender, TextView.EditorActionEventArgs eventArgs)
        {
            // Done, Search or an Enter key-down triggers the search. Marking the event handled
            // stops the editor's default action.
            if (IsDonePressed(eventArgs) || IsSearchPressed(eventArgs) || IsEnterPressed(eventArgs))
            {
                EditText.ClearKeyboardFocus();
                ShouldSearch?.Invoke(sender, null);
                eventArgs.Handled = true;
            }
            else
            {
                // Unhandled, so other actions keep their default behaviour, e.g. Next still moves
                // focus.
                eventArgs.Handled = false;
            }
        }

        private void EditTextOnTextChange(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            UpdateClearSearchButtonVisibility();
        }

        private void UpdateClearSearchButtonVisibility()
        {
            // Needs both ClearSearchButton and EditText to be non-null.
            ClearSearchButton.Visibility = string.IsNullOrEmpty(EditText.Text) ? ViewStates.Gone : ViewStates.Visible;
        }

        private static bool IsDonePressed(TextView.EditorActionEventArgs e)
        {
            return e.ActionId == ImeAction.Done;
        }

        private static bool IsSearchPressed(TextView.EditorActionEventArgs e)
        {
            return e.ActionId == ImeAction.Search;
        }

        private static bool IsEnterPressed(TextView.EditorActionEventArgs e)
        {
            // Enter arrives as a KeyEvent rather than an IME action; only the key-down counts, so
            // the key-up of the same press does not search again.
            return e.Event?.Action == KeyEventActions.Down &&
                    e.Event?.KeyCode == Keycode.Enter;
        }
    }
}
