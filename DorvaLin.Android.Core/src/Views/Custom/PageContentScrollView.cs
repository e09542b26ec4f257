/*
 * A ScrollView that measures its first child at the full inner width with an unbounded height. It
 * always centres that child horizontally, and vertically as well when the child is shorter than
 * the view. A taller child is pinned to the top so it can scroll. When the clearFocusOnTap
 * attribute is set, a tap on the scroll view clears keyboard focus from the focused child. Each
 * child that is a ViewGroup also gets a small focusable overlay view added to it.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using View = Android.Views.View;

namespace DorvaLin.Android.Core.Views.Custom
{
    [Register("dorvaLin.android.core.views.custom.PageContentScrollView")]
    public class PageContentScrollView : ScrollView
    {
        private TapDetector _tapDetector;
        
        /// <summary>
        /// Set only from the XML attribute, with a default of false. It stays false when the view
        /// is built with the context-only constructor.
        /// </summary>
        private bool _clearFocusOnTap;
        
        public PageContentScrollView(Context context) : base(context)
        {
        }

        public PageContentScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            ReadAttributes(context, attrs);
        }

        public PageContentScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
            ReadAttributes(context, attrs);
        }

        #region Private members

        private void ReadAttributes(Context context, IAttributeSet attrs)
        {
            var attributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.PageContentScrollView);
            _clearFocusOnTap = attributes.GetBoolean(Resource.Styleable.PageContentScrollView_clearFocusOnTap, false);
            attributes.Recycle();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var widthSize = MeasureSpec.GetSize(widthMeasureSpec);
            View child;
            // With no child, or under an Unspecified height such as inside another scroller, the
            // view measures 0 high.
            if (ChildCount == 0 || (child = GetChildAt(0)) == null ||
                MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Unspecified)
            {
                SetMeasuredDimension(widthSize, 0);
                return;
            }

            var childWidth = widthSize - PaddingLeft - PaddingRight;

            // Only the first child is measured. The view's own height is the spec size, whatever
            // the child's height.
            child.Measure(MeasureSpec.MakeMeasureSpec(childWidth, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));

            var heightSize = MeasureSpec.GetSize(heightMeasureSpec);
            SetMeasuredDimension(widthSize, heightSize);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (ChildCount == 0 || !(GetChildAt(0) is View child)) return;

            var width = r - l - PaddingLeft - PaddingRight;
            var height = b - t - PaddingTop - PaddingBottom;

            var childWidth = child.MeasuredWidth;
            var childHeight = child.MeasuredHeight;

            var childX = PaddingLeft + (width - childWidth) / 2;

            //if child is bigger than parent, handle scrolling
            if (childHeight > height)
            {
                child.Layout(childX, PaddingTop, childX + childWidth, PaddingTop + childHeight);
            }
            //parent is bigger than child, so we center the child
            else
            {
                // Example: with 1000 px of inner height and a 400 px child, childY is the top
                // padding plus 300.
                var childY = PaddingTop + (height - childHeight) / 2;
                child.Layout(childX, childY, childX + childWidth, childY + childHeight);
            }
        }

        public override bool OnTouchEvent(MotionEvent motionEvent)
        {
            if (_clearFocusOnTap)
            {
                _tapDetector ??= new TapDetector();
                // On a detected tap, keyboard focus is cleared from the focused child. In every
                // case the event still goes on to the base scroll handling.
                if (_tapDetector.OnTouchEvent(Context, motionEvent))
                {
                    if (!(FocusedChild is View focusedChild))
                        return base.OnTouchEvent(motionEvent);

                    focusedChild.ClearKeyboardFocus();
                }
            }

            return base.OnTouchEvent(motionEvent);
        }

        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);

            // A view added before the attribute is read gets no overlay.
            if(!_clearFocusOnTap) 
                return;
            
            // A zero-size overlay that is clickable and focusable in touch mode. It is added only
            // when the new child is a ViewGroup.
            var overlay = new View(Context){
                Clickable = true,
                Focusable = true,
                FocusableInTouchMode = true,
                LayoutParameters = new FrameLayout.LayoutParams(0, 0)
            };
            
           (child as ViewGroup)?.AddView(overlay);

        }
        #endregion
    }
}
