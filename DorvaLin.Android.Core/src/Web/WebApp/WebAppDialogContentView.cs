/*
 * Custom ViewGroup for web app dialog content that treats child 0 as the message and every later
 * child as a button. OnMeasure decides whether the buttons fit on one row and stores that in
 * _buttonsOnSameRow, which OnLayout reads, so layout depends on the measure pass that Android runs
 * before it. The message gets whatever height is left after the buttons and a fixed gap, and the
 * buttons sit right-aligned under it.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using DorvaLin.Android.Core.Util;

namespace DorvaLin.Android.Core.Web.WebApp
{
    [global::Android.Runtime.Register("dorvaLin.android.core.web.webApp.WebAppDialogContentView")]
    public class WebAppDialogContentView : ViewGroup
    {
        private const int BUTTON_SPACE = 2; // Points
        private const int MESSAGE_BUTTON_SPACE = 16; // Points

        private bool _buttonsOnSameRow;

        public WebAppDialogContentView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WebAppDialogContentView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (ChildCount < 1)
            {
                SetMeasuredDimension(0, 0);
                return;
            }

            // Spec sizes are used whatever their mode, so when there are children the view claims
            // the full offered width.
            int width = MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight;
            int height = MeasureSpec.GetSize(heightMeasureSpec) - PaddingTop - PaddingBottom;
            int buttonSpace = Context.ConvertPointsToPixels(BUTTON_SPACE);
            int buttonTotalWidth = 0;
            int buttonTotalHeight = 0;
            int buttonMaxWidth = 0;
            int buttonMaxHeight = 0;

            // Buttons are measured first, each limited to the inner width and free in height, so
            // the message can be sized from the space they leave.
            for (int i = 1; i < ChildCount; i++)
            {
                View button = GetChildAt(i);
                if (button != null)
                {
                    button.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));

                    buttonTotalWidth += button.MeasuredWidth;
                    buttonMaxWidth = Math.Max(buttonMaxWidth, button.MeasuredWidth);
                    // Gaps go only between buttons: n buttons add n-1 gaps to both totals.
                    if (i > 1)
                    {
                        buttonTotalWidth += buttonSpace;
                        buttonTotalHeight += buttonSpace;
                    }

                    buttonTotalHeight += button.MeasuredHeight;
                    buttonMaxHeight = Math.Max(buttonMaxHeight, button.MeasuredHeight);
                }
            }

            int totalHeight;
            // With inner width 300 px, a 4 px gap and buttons 100 and 120 px wide, the total 224
            // is under 300, giving one row as tall as the tallest button; with 200 and 120 the
            // total 324 stacks them, and the height becomes the heights plus gaps.
            if (buttonTotalWidth < width)
            {
                _buttonsOnSameRow = true;
                totalHeight = buttonMaxHeight;
            }
            else
            {
                _buttonsOnSameRow = false;
                totalHeight = buttonTotalHeight;
            }

            View messageView = GetChildAt(0);
            if (messageView != null)
            {
                // The message-to-button gap is added whenever a message view exists, even with no
                // buttons.
                totalHeight += Context.ConvertPointsToPixels(MESSAGE_BUTTON_SPACE);

                // The height left after the buttons caps the message, clamped at 0 so an oversized
                // button block yields an AtMost 0 spec instead of a negative one.
                int messageHeight = Math.Max(0, height - totalHeight);
                messageView.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(messageHeight, MeasureSpecMode.AtMost));

                totalHeight += messageView.MeasuredHeight;
            }

            SetMeasuredDimension(width + PaddingLeft + PaddingRight, totalHeight + PaddingTop + PaddingBottom);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (ChildCount < 1)
                return;

            View messageView = GetChildAt(0);
            if (messageView != null)
                messageView.Layout(PaddingLeft, PaddingTop, PaddingLeft + messageView.MeasuredWidth, PaddingTop + messageView.MeasuredHeight);

            // Buttons start below the message plus the fixed gap; a null child 0 leaves only
            // padding and gap.
            int buttonPanelTop = PaddingTop + (messageView?.MeasuredHeight ?? 0) + Context.ConvertPointsToPixels(MESSAGE_BUTTON_SPACE);
            int buttonSpace = Context.ConvertPointsToPixels(BUTTON_SPACE);
            if (_buttonsOnSameRow)
            {
                // x starts one gap past the inner right edge so the first subtraction puts the
                // first button flush right, and buttons run right to left in child order; with
                // inner right 290, gap 4 and widths 100 and 120, x goes 294, then 190 (190 to
                // 290), then 66 (66 to 186).
                int x = r - l - PaddingRight + buttonSpace;
                for (int i = 1; i < ChildCount; i++)
                {
                    View button = GetChildAt(i);
                    if (button != null)
                    {
                        x -= button.MeasuredWidth + buttonSpace;
                        button.Layout(x, buttonPanelTop, x + button.MeasuredWidth, buttonPanelTop + button.MeasuredHeight);
                    }
                }
            }
            else
            {
                int y = buttonPanelTop;
                for (int i = 1; i < ChildCount; i++)
                {
                    View button = GetChildAt(i);
                    if (button != null)
                    {
                        // Stacked buttons are each right-aligned and placed top to bottom in child
                        // order, one gap apart.
                        int x = r - l - PaddingRight - button.MeasuredWidth;
                        button.Layout(x, y, x + button.MeasuredWidth, y + button.MeasuredHeight);
                        y += button.MeasuredHeight + buttonSpace;
                    }
                }
            }
        }
    }
}
