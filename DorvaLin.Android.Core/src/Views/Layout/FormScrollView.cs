/*
 * A vertical ScrollView whose scrolling can be switched off. When scrolling is off it neither
 * scrolls nor intercepts touches, and it measures its first child to the exact space it is given,
 * so the content fits the visible area instead of its full height. MeasureWithVisibleSize forces
 * the same measuring while scrolling is on. A tap on the view clears keyboard focus from the
 * focused child.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;

namespace DorvaLin.Android.Core.Views.Layout
{
    public sealed class FormScrollView : ScrollView
    {
        private readonly TapDetector _tapDetector = new TapDetector();

        private bool _scrollerEnabled = true;
        public bool ScrollerEnabled
        {
            get
            {
                return _scrollerEnabled;
            }
            set
            {
                _scrollerEnabled = value;
                UpdateScrollerEnabled();
            }
        }

        public bool MeasureWithVisibleSize { get; set; }

        private bool ContainsChildren => ChildCount > 0;

        public FormScrollView(Context context) : base(context)
        {
            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
            HorizontalFadingEdgeEnabled = false;
            VerticalFadingEdgeEnabled = false;
        }

        private void UpdateScrollerEnabled()
        {
            VerticalScrollBarEnabled = ScrollerEnabled;
            // The child is marked for layout and a new layout is requested because OnMeasure picks
            // its branch from ScrollerEnabled.
            if(ContainsChildren)
            {
                GetChildAt(0).ForceLayout();
            }
            RequestLayout();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var widthMeasureSpecMode = MeasureSpec.GetMode(widthMeasureSpec);
            var heightMeasureSpecMode = MeasureSpec.GetMode(heightMeasureSpec);
            // Used only when neither spec is Unspecified, because an Unspecified size carries no
            // limit to fill. For example, EXACTLY 1080 by AT_MOST 1600 with scrolling off measures
            // the child with those specs and reports 1080 by 1600.
            if(((!ScrollerEnabled && ContainsChildren) || MeasureWithVisibleSize) &&
               widthMeasureSpecMode != MeasureSpecMode.Unspecified &&
               heightMeasureSpecMode != MeasureSpecMode.Unspecified)
            {
                GetChildAt(0)?.Measure(widthMeasureSpec, heightMeasureSpec);
                SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
            }
            else
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            }
        }

        public override bool OnTouchEvent(MotionEvent motionEvent)
        {
            // Tap detection runs before the scroll check, so a tap clears focus even when
            // scrolling is off.
            if(_tapDetector.OnTouchEvent(Context, motionEvent))
            {
                var focusedView = FocusedChild;
                if(focusedView != null)
                {
                    focusedView.ClearKeyboardFocus();
                }
            }
            if(!ScrollerEnabled)
            {
                // Returning false leaves the event unconsumed.
                return false;
            }
            return base.OnTouchEvent(motionEvent);
        }

        public override bool OnInterceptTouchEvent(MotionEvent motionEvent)
        {
            if(!ScrollerEnabled)
            {
                // Not intercepting lets the children receive drag gestures.
                return false;
            }
            return base.OnInterceptTouchEvent(motionEvent);
        }

    }
}
