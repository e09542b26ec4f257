// Stand-in for the Android host API: more members of views, view groups, text and image views, activities and
// dialogs that the app's views call (constructors with a default style, focus and scroll flags, z-order, positions,
// compound drawables, the view property animator, activity task handling). Nothing is drawn on the host: properties
// keep their values, and an animation sets its end values at once and ends on the main looper.
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ScrollbarStyles
    {
        InsideOverlay = 0,
        InsideInset = 16777216,
        OutsideOverlay = 33554432,
        OutsideInset = 50331648,
    }

    public enum DescendantFocusability
    {
        BeforeDescendants = 131072,
        AfterDescendants = 262144,
        BlocksDescendants = 393216,
    }

    public partial class View
    {
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : this(context, attrs, defStyleAttr)
        {
        }

        public Resources Resources => Context.Resources;

        public bool FocusableInTouchMode { get; set; }

        public bool LongClickable { get; set; }

        public virtual bool Activated { get; set; }

        public virtual bool Pressed { get; set; }

        public string ContentDescription { get; set; }

        public bool VerticalScrollBarEnabled { get; set; } = true;

        public bool HorizontalFadingEdgeEnabled { get; set; }

        public bool VerticalFadingEdgeEnabled { get; set; }

        public bool NestedScrollingEnabled { get; set; }

        public ScrollbarStyles ScrollBarStyle { get; set; }

        public void SetBackgroundResource(int resid)
        {
            Background = resid == 0 ? null : Context.Resources.GetDrawable(resid, null);
        }

        // Puts the view last in its parent's children, above its siblings.
        public void BringToFront()
        {
            (Parent as ViewGroup)?.BringChildToFront(this);
        }

        public void PostInvalidateOnAnimation()
        {
            Post(Invalidate);
        }

        public float GetX() => Left + TranslationX;

        public float GetY() => Top + TranslationY;

        public void SetX(float x) => TranslationX = x - Left;

        public void SetY(float y) => TranslationY = y - Top;

        // The view's top left corner in its window: the offsets of the view and its ancestors added up.
        public void GetLocationInWindow(int[] outLocation)
        {
            float x = 0, y = 0;
            for (var view = this; view != null; view = view.Parent as View)
            {
                x += view.Left + view.TranslationX;
                y += view.Top + view.TranslationY;
            }
            outLocation[0] = (int)x;
            outLocation[1] = (int)y;
        }

        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);
    }

    public abstract partial class ViewGroup
    {
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : this(context, attrs, defStyleAttr)
        {
        }

        public DescendantFocusability DescendantFocusability { get; set; } = DescendantFocusability.BeforeDescendants;

        public bool DisallowInterceptTouchEvent { get; private set; }

        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            DisallowInterceptTouchEvent = disallowIntercept;
            (Parent as ViewGroup)?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }

        public virtual void BringChildToFront(View child)
        {
            if (_children.Remove(child))
            {
                _children.Add(child);
                RequestLayout();
            }
        }

        // Adds a child during layout: as AddView, without asking for another layout pass.
        protected bool AddViewInLayout(View child, int index, LayoutParams @params)
        {
            return AddViewInLayout(child, index, @params, false);
        }

        protected bool AddViewInLayout(View child, int index, LayoutParams @params, bool preventRequestLayout)
        {
            if (child.Parent != null)
            {
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            child.LayoutParameters = CheckedLayoutParams(@params);
            if (index < 0 || index > _children.Count)
            {
                _children.Add(child);
            }
            else
            {
                _children.Insert(index, child);
            }
            child.Parent = this;
            if (IsAttachedToWindow)
            {
                child.DispatchAttachedToWindow();
            }
            OnViewAdded(child);
            return true;
        }
    }

    // Animates properties of a view. The host shows no frames, so each value is set at once; the start and end
    // actions run on the main looper, the end one after the duration.
    [Register("android/view/ViewPropertyAnimator", DoNotGenerateAcw = true)]
    public partial class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View _view;
        long _duration = 300;
        long _startDelay;
        Action _endAction;
        Action _startAction;
        Animator.IAnimatorListener _listener;

        bool _scheduled;

        internal ViewPropertyAnimator(View view)
        {
            _view = view;
        }

        public ViewPropertyAnimator SetDuration(long duration)
        {
            _duration = duration;
            return Schedule();
        }

        public ViewPropertyAnimator SetStartDelay(long startDelay)
        {
            _startDelay = startDelay;
            return Schedule();
        }

        public ViewPropertyAnimator SetInterpolator(ITimeInterpolator interpolator) => Schedule();

        public ViewPropertyAnimator SetListener(Animator.IAnimatorListener listener)
        {
            _listener = listener;
            return Schedule();
        }

        public ViewPropertyAnimator WithLayer() => Schedule();

        public ViewPropertyAnimator WithStartAction(Action runnable)
        {
            _startAction = runnable;
            return Schedule();
        }

        public ViewPropertyAnimator WithEndAction(Action runnable)
        {
            _endAction = runnable;
            return Schedule();
        }

        public ViewPropertyAnimator Alpha(float value)
        {
            _view.Alpha = value;
            return Schedule();
        }

        public ViewPropertyAnimator TranslationX(float value)
        {
            _view.TranslationX = value;
            return Schedule();
        }

        public ViewPropertyAnimator TranslationY(float value)
        {
            _view.TranslationY = value;
            return Schedule();
        }

        public ViewPropertyAnimator X(float value)
        {
            _view.SetX(value);
            return Schedule();
        }

        public ViewPropertyAnimator Y(float value)
        {
            _view.SetY(value);
            return Schedule();
        }

        public ViewPropertyAnimator ScaleX(float value)
        {
            _view.ScaleX = value;
            return Schedule();
        }

        public ViewPropertyAnimator ScaleY(float value)
        {
            _view.ScaleY = value;
            return Schedule();
        }

        public ViewPropertyAnimator Rotation(float value)
        {
            _view.Rotation = value;
            return Schedule();
        }

        public void Start() => Schedule();

        public void Cancel()
        {
            _endAction = null;
            _listener = null;
        }

        ViewPropertyAnimator Schedule()
        {
            if (!_scheduled)
            {
                _scheduled = true;
                var handler = new Handler(Looper.MainLooper);
                handler.Post(() =>
                {
                    _startAction?.Invoke();
                    handler.PostDelayed(() =>
                    {
                        _endAction?.Invoke();
                    }, _startDelay + _duration);
                });
            }
            return this;
        }
    }
}

namespace Android.Widget
{
    public partial class TextView
    {
        Typeface _typeface;

        public PaintFlags PaintFlags { get; set; } = PaintFlags.AntiAlias;

        public int CurrentTextColor => TextColors?.DefaultColor ?? unchecked((int)0xFF000000);

        public Typeface Typeface
        {
            get => _typeface;
            set => SetTypeface(value);
        }

        public int CompoundDrawablePadding { get; set; }

        public int LineHeight => (int)Math.Ceiling(TextSize * 1.2f);

        public Drawable[] CompoundDrawables { get; private set; } = new Drawable[4];

        public virtual void SetTypeface(Typeface tf)
        {
            _typeface = tf;
        }

        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            CompoundDrawables = new[] { left, top, right, bottom };
        }

        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
            Drawable Load(int id) => id == 0 ? null : Context.Resources.GetDrawable(id, null);
            CompoundDrawables = new[] { Load(left), Load(top), Load(right), Load(bottom) };
        }
    }

    public partial class ImageView
    {
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : this(context, attrs)
        {
        }
    }

    public partial class RelativeLayout
    {
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : this(context, attrs, defStyleAttr)
        {
        }
    }

    public partial class ScrollView
    {
        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs)
        {
        }
    }

    public partial class GridView
    {
        public GridView(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs)
        {
        }
    }
}

namespace Android.Webkit
{
    public partial class WebView
    {
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs)
        {
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        public RecyclerView(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs)
        {
        }
    }
}

namespace Android.Views
{
    public partial class SurfaceView
    {
        public SurfaceView(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs)
        {
        }
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        public Looper MainLooper => Looper.MainLooper;
    }
}

namespace Android.Graphics.Drawables
{
    public abstract partial class Drawable
    {
        public void SetBounds(int left, int top, int right, int bottom)
        {
            Bounds = new Rect(left, top, right, bottom);
        }
    }
}

namespace Android.App
{
    public partial class Activity
    {
        public string Title { get; set; }

        // The app's one task: its activities in the order they were started, the first being its root.
        internal static readonly List<Activity> _task = new List<Activity>();

        public bool IsTaskRoot
        {
            get
            {
                lock (_task)
                {
                    return _task.Count == 0 || _task[0] == this;
                }
            }
        }

        // The host keeps the task in front; moving it back is reported as done.
        public bool MoveTaskToBack(bool nonRoot) => nonRoot || IsTaskRoot;

        // Adds the view to the window's content, next to what is there.
        public void AddContentView(Android.Views.View view, Android.Views.ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params;
            if (ContentView is Android.Views.ViewGroup content && ContentView.Parent == Window.DecorView)
            {
                content.AddView(view, @params);
            }
            else if (ContentView == null)
            {
                SetContentView(view);
            }
            else
            {
                ((Android.Views.ViewGroup)Window.DecorView).AddView(view, @params);
            }
        }
    }

    public partial class Dialog
    {
        public event EventHandler CancelEvent;
    }
}

namespace Android.Animation
{
    public partial class ValueAnimator
    {
        public const int Infinite = -1;

        public int RepeatCount { get; set; }
    }
}
