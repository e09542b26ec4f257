/*
 * Wraps a search text field and a clear button found among its children. While attached, it shows
 * the clear button only when the field has text; a click empties the field and then runs
 * ClearSearchCommand if one is set.
 */
using System;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace DorvaLin.Android.Core.Views.Widget.Opportunity
{
    [Register("dorvaLin.android.core.views.widget.opportunity.ProductSearchBox")]
    public class ProductSearchBox : RelativeLayout
    {
        ImageButton _clearSearchButton;
        EditText _editText;

        public ICommand ClearSearchCommand { get; set; }

        public ProductSearchBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Children are looked up on attach, and the handlers are hooked here and removed on
        /// detach, so each attach adds them once.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            _editText = FindViewById<EditText>(Resource.Id.opportunityPositionProductSearchEditText);
            _editText.TextChanged += OnTextChanged;
            _clearSearchButton = FindViewById<ImageButton>(Resource.Id.opportunityPositionProductSearchClearButton);
            _clearSearchButton.Click += ClearSearchButtonClick;
        }

        protected override void OnDetachedFromWindow()
        {
            _clearSearchButton.Click -= ClearSearchButtonClick;
            _editText.TextChanged -= OnTextChanged;
            base.OnDetachedFromWindow();
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_clearSearchButton != null)
            {
                // Invisible rather than Gone keeps the button's space, so the layout does not
                // shift as text appears.
                _clearSearchButton.Visibility = string.IsNullOrEmpty(_editText.Text) ? ViewStates.Invisible : ViewStates.Visible;
            }
        }

        void ClearSearchButtonClick(object sender, EventArgs e)
        {
            _editText.Text = string.Empty;
            ClearSearchCommand?.Execute(null);
        }
    }
}
