/*
 * Square grid cell for one app that keeps its binding data context only while attached to a window
 * and fits its label's line count to the space it has. Detaching moves the data context into a
 * cache and clears it. Attaching restores it and resets a counter, so the label is fitted again on
 * the next two draws. Fitting picks one line when the label has no space or its first word is
 * wider than the label. Otherwise it picks as many lines as the label's inner height allows.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using View = Android.Views.View;

namespace DorvaLin.Android.Core.Views.Widget.Appselection
{
    [Register("dorvaLin.android.core.views.widget.appselection.AppSelectorItemView")]
    public class AppSelectorItemView : RelativeLayout, IBindingOwnerAdapterItem
    {
        private const int SINGLE_LINE_LABEL = 1;
        
        /// <summary>
        /// Holds the data context while the view is detached, so the bindings stay idle until
        /// attach restores it.
        /// </summary>
        private object _cachedDataContext;
        private bool _isAttachedToWindow;
        /// <summary>
        /// Counts label fittings since the last attach. OnDraw fits the label only while this is
        /// below 2.
        /// </summary>
        private int _needLabelCalculation;

        public IMvxBindingContext BindingContext { get; set; }
        public object DataContext
        {
            get
            {
                return BindingContext.DataContext;
            }
            set
            {
                // While detached the value is only cached, and any current data context is cleared
                // so the bindings stay idle.
                if (_isAttachedToWindow)
                {
                    BindingContext.DataContext = value;
                }
                else
                {
                    _cachedDataContext = value;

                    // Remove the binding context only when it is already set
                    if (BindingContext.DataContext != null)
                    {
                        BindingContext.DataContext = null;
                    }
                }
            }
        }

        public AppSelectorItemView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            _needLabelCalculation = 0;
            _isAttachedToWindow = true;

            // Restores the cached item only when no data context is active yet.
            if (_cachedDataContext != null && DataContext == null)
            {
                DataContext = _cachedDataContext;
            }
        }

        protected override void OnDetachedFromWindow()
        {
            // Caching happens while _isAttachedToWindow is still true, so the null assignment goes
            // straight to the binding context. Clearing the flag first would make the setter
            // overwrite the cache with null.
            _cachedDataContext = DataContext;
            DataContext = null;

            base.OnDetachedFromWindow();

            _isAttachedToWindow = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ClearAllBindings();
                _cachedDataContext = null;
            }

            base.Dispose(disposing);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // keeps the item square
            base.OnMeasure(widthMeasureSpec, widthMeasureSpec);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            if (_needLabelCalculation < 2)
            {
                SetLabelMaxLines();
                _needLabelCalculation++;
            }
        }

        private void SetLabelMaxLines()
        {
            var labelView = FindViewById<TextView>(Resource.Id.AppSelectorItemLabelId);

            var maxLines = CalculateMaxLines(labelView);
            
            // Single-line mode goes first: turning it off resets the max lines to unlimited.
            labelView.SetSingleLine(maxLines == SINGLE_LINE_LABEL);
            labelView.SetMaxLines(maxLines);
        }

        private static int CalculateMaxLines(TextView textView)
        {
            // The || short-circuits, so IsFirstWordTooLong only runs on text that contains a
            // space. GetFirstWord therefore never sees an IndexOf result of -1.
            if (IsOneWordLabel(textView) || IsFirstWordTooLong(textView))
            {
                return SINGLE_LINE_LABEL;
            }

            return GetMaxLines(textView);
        }

        private static bool IsOneWordLabel(TextView textView)
        {
            return !textView.Text.Contains(" ");
        }

        private static bool IsFirstWordTooLong(TextView textView)
        {
            var firstWordWidth = CalculateFirstWordWidth(textView);
            var viewWidth = textView.MeasuredWidth;
            // Compares the first word's pixel width with the label's measured width. A word wider
            // than the label forces one line.
            return firstWordWidth > viewWidth;
        }

        private static int CalculateFirstWordWidth(TextView textView)
        {
            var firstWord = GetFirstWord(textView.Text);

            var bounds = new Rect();
            textView.Paint.GetTextBounds(firstWord, 0, firstWord.Length, bounds);

            return bounds.Width();
        }

        private static string GetFirstWord(string text)
        {
            var firstWhitespaceIndex = text.IndexOf(" ", System.StringComparison.Ordinal);
            return text.Substring(0, firstWhitespaceIndex);
        }

        private static int GetMaxLines(TextView textView)
        {
            var labelviewHeight = GetLabelViewHeight(textView);
            var singleLineHeight = textView.LineHeight;

            // Counts the whole lines that fit in the inner height and takes one off when the
            // height divides evenly. With a line height of 30, a height of 100 gives 3 and a
            // height of 90 gives 2.
            var minimalCompleteLines = labelviewHeight / singleLineHeight;

            if (labelviewHeight % singleLineHeight == 0)
            {
                minimalCompleteLines--;
            }

            return minimalCompleteLines;
        }

        private static int GetLabelViewHeight(View view)
        {
            return view.Height - view.PaddingTop - view.PaddingBottom;
        }
    }
}
