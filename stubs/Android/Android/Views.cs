// Stand-in for the Android host API: android.view (View, ViewGroup, layout parameters, MeasureSpec, MotionEvent, KeyEvent, Window, LayoutInflater); a view keeps its properties, children, listeners and layout parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Top = 48,
        Bottom = 80,
        Center = 17,
        FillHorizontal = 7,
        FillVertical = 112,
        Fill = 119,
        Start = 8388611,
        End = 8388613,
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648,
    }

    [Register("android/view/ViewParent", "", "Android.Views.IViewParentInvoker")]
    public interface IViewParent : IJavaObject
    {
    }

    [Register("android/view/View", DoNotGenerateAcw = true)]
    public partial class View : Java.Lang.Object
    {
        IOnClickListener _onClickListener;

        public View(Context context)
        {
            Context = context;
        }

        /// <summary>
        /// The attributes are ignored: no id, padding, background or other view attribute is read
        /// from them, unlike Android's View; LayoutInflater.CreateView sets the id and size itself.
        /// </summary>
        public View(Context context, IAttributeSet attrs)
            : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context)
        {
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        EventHandler _click;

        // A click handler makes the view clickable, as SetOnClickListener does.
        public event EventHandler Click
        {
            add { _click += value; Clickable = true; }
            remove { _click -= value; }
        }

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public event EventHandler<TouchEventArgs> Touch;

        public Context Context { get; private set; }

        public virtual int Id { get; set; } = -1;

        public virtual Java.Lang.Object Tag { get; set; }

        public virtual ViewStates Visibility { get; set; }

        public virtual bool Enabled { get; set; } = true;

        public virtual float Alpha { get; set; } = 1f;

        public virtual bool Selected { get; set; }

        public virtual bool Focusable { get; set; }

        public virtual bool Clickable { get; set; }

        public virtual float TranslationX { get; set; }

        public virtual float TranslationY { get; set; }

        public virtual float ScaleX { get; set; } = 1f;

        public virtual float ScaleY { get; set; } = 1f;

        public virtual float Rotation { get; set; }

        public virtual Drawable Background { get; set; }

        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

        public IViewParent Parent { get; internal set; }

        public bool IsAttachedToWindow { get; private set; }

        bool _layoutRequested;

        public bool HasFocus { get; private set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Right { get; private set; }

        public int Bottom { get; private set; }

        public int Width => Right - Left;

        public int Height => Bottom - Top;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
            RequestLayout();
        }

        public virtual void SetBackgroundColor(Color color)
        {
            Background = new ColorDrawable(color);
        }

        public void SetOnClickListener(IOnClickListener listener)
        {
            _onClickListener = listener;
            Clickable = listener != null || Clickable;
        }

        /// <summary>
        /// IsFocused and HasFocus are the same flag, set only on the view that took the focus; on
        /// Android HasFocus is also true for each of its ancestors.
        /// </summary>
        public bool IsFocused => HasFocus;

        // Whether the view draws anything itself; no screen draws here.
        public void SetWillNotDraw(bool willNotDraw)
        {
        }

        public bool HasOnClickListeners => _onClickListener != null || _click != null;

        public virtual bool PerformClick()
        {
            if (_onClickListener == null && _click == null)
            {
                return false;
            }
            // Both the listener and the Click handlers run, listener first; in Xamarin.Android the
            // Click event is installed through SetOnClickListener, so the two replace each other.
            _onClickListener?.OnClick(this);
            _click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        // A touch goes to the Touch handlers first; if none handles it, to OnTouchEvent.
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Touch != null && Enabled)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // A disabled clickable view declines the touch here, while Android's still consumes it
            // without clicking; any Up clicks, with no Down, pressed state or long press tracked.
            if (!Enabled || !Clickable)
            {
                return false;
            }
            if (e.ActionMasked == MotionEventActions.Up)
            {
                PerformClick();
            }
            return true;
        }

        public bool RequestFocus() => RequestFocus(FocusSearchDirection.Down, null);

        // The overload that subclasses override (a plain RequestFocus goes through it, as on Android).
        public virtual bool RequestFocus(FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
            if (!Focusable || Visibility != ViewStates.Visible)
            {
                return false;
            }
            // One view of a window has the focus: the one that had it loses it.
            var focused = RootView;
            while (focused != null && !focused.HasFocus)
            {
                focused = (focused as ViewGroup)?.FocusedChild;
            }
            if (focused != this)
            {
                focused?.ClearFocus();
            }
            SetFocus(true);
            return true;
        }

        public virtual void ClearFocus()
        {
            SetFocus(false);
        }

        public bool Post(Action action)
        {
            return new Handler(Looper.MainLooper).Post(action);
        }

        public virtual void RequestLayout()
        {
            _layoutRequested = true;
            (Parent as View)?.RequestLayout();
        }

        public virtual void Invalidate()
        {
        }

        public T FindViewById<T>(int id)
            where T : View
        {
            // FindViewById(-1) finds any view whose Id is still the default -1; Android returns
            // null for View.NO_ID.
            return FindViewTraversal(id) as T;
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // No measure cache and no check that OnMeasure called SetMeasuredDimension, which
            // Android enforces with an IllegalStateException.
            OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        public void Layout(int l, int t, int r, int b)
        {
            bool changed = l != Left || t != Top || r != Right || b != Bottom;
            int oldWidth = Right - Left, oldHeight = Bottom - Top;
            int oldLeft = Left, oldTop = Top, oldRight = Right, oldBottom = Bottom;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            _layoutRequested = false;
            if (r - l != oldWidth || b - t != oldHeight)
            {
                OnSizeChanged(r - l, b - t, oldWidth, oldHeight);
            }
            OnLayout(changed, l, t, r, b);
            if (changed)
            {
                RaiseLayoutChange(l, t, r, b, oldLeft, oldTop, oldRight, oldBottom);
            }
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        // The host scrolls no view past its edge, so this is never reached.
        protected virtual void OnOverScrolled(int scrollX, int scrollY, bool clampedX, bool clampedY)
        {
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Uses 0 where Android uses the suggested minimum size from the background and minimum
            // width or height, so under Unspecified a plain view measures 0 by 0; under AtMost or
            // Exactly 500 it gets 500 either way.
            SetMeasuredDimension(GetDefaultSize(0, widthMeasureSpec), GetDefaultSize(0, heightMeasureSpec));
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        public static int GetDefaultSize(int size, int measureSpec)
        {
            var mode = MeasureSpec.GetMode(measureSpec);
            return mode == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(measureSpec);
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        public virtual void Draw(Canvas canvas)
        {
            // Only OnDraw runs: no background, children or foreground are drawn, unlike Android's
            // Draw, which draws them all around OnDraw.
            OnDraw(canvas);
        }

        // Called once a layout file's element and its children are all made into views.
        protected virtual void OnFinishInflate()
        {
        }

        internal void FinishInflate()
        {
            OnFinishInflate();
        }

        public static View Inflate(Context context, int resource, ViewGroup root)
        {
            return LayoutInflater.From(context).Inflate(resource, root);
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        internal virtual View FindViewTraversal(int id)
        {
            return Id == id ? this : null;
        }

        internal virtual void DispatchAttachedToWindow()
        {
            IsAttachedToWindow = true;
            OnAttachedToWindow();
        }

        internal virtual void DispatchDetachedFromWindow()
        {
            OnDetachedFromWindow();
            IsAttachedToWindow = false;
            RaiseViewDetachedFromWindow();
        }

        void SetFocus(bool focused)
        {
            if (HasFocus == focused)
            {
                return;
            }
            HasFocus = focused;
            // Always reports Forward and no rectangle, also when the focus is lost; Android passes
            // the direction of the request, and 0 on ClearFocus.
            OnFocusChanged(focused, FocusSearchDirection.Forward, null);
            FocusChange?.Invoke(this, new FocusChangeEventArgs(focused));
        }

        protected virtual void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
        }

        [Register("android/view/View$OnClickListener", "", "Android.Views.View/IOnClickListenerInvoker")]
        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public static class MeasureSpec
        {
            const int ModeMask = unchecked((int)0xC0000000);

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
            {
                return (size & ~ModeMask) | ((int)mode & ModeMask);
            }

            public static int GetSize(int measureSpec)
            {
                return measureSpec & ~ModeMask;
            }

            public static MeasureSpecMode GetMode(int measureSpec)
            {
                return (MeasureSpecMode)(measureSpec & ModeMask);
            }
        }
    }

    [Register("android/view/ViewGroup", DoNotGenerateAcw = true)]
    public abstract partial class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context)
            : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index)
        {
            return index >= 0 && index < _children.Count ? _children[index] : null;
        }

        public int IndexOfChild(View child)
        {
            return _children.IndexOf(child);
        }

        public virtual void AddView(View child)
        {
            AddView(child, -1);
        }

        public virtual void AddView(View child, int index)
        {
            AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());
        }

        public virtual void AddView(View child, int width, int height)
        {
            // A plain LayoutParams rather than this group's own kind; Android starts from
            // GenerateDefaultLayoutParams and sets width and height on it, as LayoutParamsOfSize
            // does.
            AddView(child, -1, new LayoutParams(width, height));
        }

        public virtual void AddView(View child, LayoutParams @params)
        {
            AddView(child, -1, @params);
        }

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            AddViewInLayout(child, index, @params, false);
            RequestLayout();
        }

        public virtual void OnViewAdded(View child)
        {
        }

        public virtual void RemoveView(View view)
        {
            RemoveViewAt(_children.IndexOf(view));
        }

        public virtual void RemoveViewAt(int index)
        {
            if (index < 0 || index >= _children.Count)
            {
                return;
            }
            var child = _children[index];
            _children.RemoveAt(index);
            Detach(child);
            RequestLayout();
        }

        public virtual void RemoveAllViews()
        {
            var children = _children.ToArray();
            _children.Clear();
            foreach (var child in children)
            {
                Detach(child);
            }
            RequestLayout();
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (!OnInterceptTouchEvent(e))
            {
                // Each event is hit-tested on its own, last-added child first, against
                // Left/Top/Right/Bottom with translation and scale ignored; Android instead keeps
                // sending a gesture to the child that took its Down, wherever later events land,
                // and sends that child Cancel when the group intercepts. A child at Left 10, Top
                // 20 touched at (15, 30) gets (5, 10).
                for (int i = _children.Count - 1; i >= 0; i--)
                {
                    var child = _children[i];
                    float x = e.GetX();
                    float y = e.GetY();
                    if (child.Visibility == ViewStates.Visible && x >= child.Left && x < child.Right && y >= child.Top && y < child.Bottom
                        && child.DispatchTouchEvent(MotionEvent.Obtain(e.DownTime, e.EventTime, e.Action, x - child.Left, y - child.Top, MetaKeyStates.None)))
                    {
                        return true;
                    }
                }
            }
            return base.DispatchTouchEvent(e);
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        }

        // The layout parameters of this group's kind with the size a layout file gives a child.
        internal LayoutParams LayoutParamsOfSize(int width, int height)
        {
            var layoutParams = GenerateDefaultLayoutParams();
            layoutParams.Width = width;
            layoutParams.Height = height;
            return layoutParams;
        }

        protected abstract override void OnLayout(bool changed, int l, int t, int r, int b);

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal override void DispatchAttachedToWindow()
        {
            base.DispatchAttachedToWindow();
            foreach (var child in _children.ToArray())
            {
                child.DispatchAttachedToWindow();
            }
        }

        internal override void DispatchDetachedFromWindow()
        {
            foreach (var child in _children.ToArray())
            {
                child.DispatchDetachedFromWindow();
            }
            base.DispatchDetachedFromWindow();
        }

        void Detach(View child)
        {
            if (child.IsAttachedToWindow)
            {
                child.DispatchDetachedFromWindow();
            }
            child.Parent = null;
        }

        [Register("android/view/ViewGroup$LayoutParams", DoNotGenerateAcw = true)]
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source)
                : this(source.Width, source.Height)
            {
            }

            /// <summary>
            /// Reads nothing from the attributes, so width and height stay 0; Android reads
            /// layout_width and layout_height here and fails when they are missing.
            /// </summary>
            public LayoutParams(Context c, IAttributeSet attrs)
            {
            }

            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        [Register("android/view/ViewGroup$MarginLayoutParams", DoNotGenerateAcw = true)]
        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source)
                : base(source)
            {
            }

            public MarginLayoutParams(MarginLayoutParams source)
                : base(source)
            {
                SetMargins(source.LeftMargin, source.TopMargin, source.RightMargin, source.BottomMargin);
            }

            /// <summary>
            /// No margins are read from the attributes either, unlike Android's handling of the
            /// layout_margin attributes.
            /// </summary>
            public MarginLayoutParams(Context c, IAttributeSet attrs)
                : base(c, attrs)
            {
            }

            protected MarginLayoutParams(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}

namespace Android.Views
{
    public enum Keycode
    {
        Unknown = 0,
        Back = 4,
        Num0 = 7,
        Num1 = 8,
        Num2 = 9,
        Num3 = 10,
        Num4 = 11,
        Num5 = 12,
        Num6 = 13,
        Num7 = 14,
        Num8 = 15,
        Num9 = 16,
        Enter = 66,
        Del = 67,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    [Register("android/view/KeyEvent", DoNotGenerateAcw = true)]
    public partial class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }
}

namespace Android.Views
{
    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        HoverMove = 7,
        Scroll = 8,
        HoverEnter = 9,
        HoverExit = 10,
        Mask = 255,
    }

    [Flags]
    public enum MetaKeyStates
    {
        None = 0,
    }

    // One touch of one pointer at a place and time.
    [Register("android/view/MotionEvent", DoNotGenerateAcw = true)]
    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly float _x;
        readonly float _y;

        MotionEvent(long downTime, long eventTime, MotionEventActions action, float x, float y)
        {
            DownTime = downTime;
            EventTime = eventTime;
            Action = action;
            _x = x;
            _y = y;
        }

        public MotionEventActions Action { get; }

        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;

        public long DownTime { get; }

        public long EventTime { get; }

        public int PointerCount => 1;

        /// <summary>
        /// RawX and RawY equal GetX and GetY, so once a group offsets an event they are relative to
        /// the child too; Android keeps them in screen coordinates.
        /// </summary>
        public float RawX => _x;

        public float RawY => _y;

        public float GetX() => _x;

        public float GetY() => _y;

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
        {
            return new MotionEvent(downTime, eventTime, action, x, y);
        }

        public void Recycle()
        {
        }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128,
        Fullscreen = 1024,
        Secure = 8192,
        TranslucentStatus = 67108864,
        DrawsSystemBarBackgrounds = -2147483648,
    }

    // A window's decor view. The host lays out no window (it has no screen to fit) but a full-screen one, which fills the
    // host's screen (1080 x 1920 px) and is laid out again after each layout request.
    sealed class HostDecorView : Android.Widget.FrameLayout
    {
        readonly Window _window;
        bool _posted;

        public HostDecorView(Context context, Window window)
            : base(context)
        {
            _window = window;
        }

        public override void RequestLayout()
        {
            base.RequestLayout();
            if (!_posted && (_window.Attributes.Flags & WindowManagerFlags.Fullscreen) != 0)
            {
                _posted = true;
                new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
                {
                    _posted = false;
                    Measure(MeasureSpec.MakeMeasureSpec(1080, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(1920, MeasureSpecMode.Exactly));
                    Layout(0, 0, 1080, 1920);
                });
            }
        }
    }

    // An activity's window: its decor view holds the content view, and it keeps its flags and layout.
    [Register("android/view/Window", DoNotGenerateAcw = true)]
    public class Window : Java.Lang.Object
    {
        readonly Android.Widget.FrameLayout _decor;

        public Window(Context context)
        {
            Context = context;
            _decor = new HostDecorView(context, this);
            Attributes = new WindowManagerLayoutParams();
        }

        public Context Context { get; }

        public View DecorView => _decor;

        public WindowManagerLayoutParams Attributes { get; set; }

        public View CurrentFocus => FindFocus(_decor);

        public void SetContentView(View view)
        {
            // The view becomes the decor view's only child; Android places it in a content frame
            // inside the decor, so there its parent is not the decor view.
            _decor.RemoveAllViews();
            if (view != null)
            {
                _decor.AddView(view);
            }
        }

        public T FindViewById<T>(int id)
            where T : View
        {
            return _decor.FindViewById<T>(id);
        }

        public void AddFlags(WindowManagerFlags flags)
        {
            Attributes.Flags |= flags;
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Attributes.Flags &= ~flags;
        }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        }

        public void SetLayout(int width, int height)
        {
            Attributes.Width = width;
            Attributes.Height = height;
        }

        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable drawable)
        {
            _decor.Background = drawable;
        }

        public void SetStatusBarColor(Android.Graphics.Color color)
        {
            _statusBarColor = color;
        }

        public void SetNavigationBarColor(Android.Graphics.Color color)
        {
            _navigationBarColor = color;
        }

        Android.Graphics.Color _statusBarColor;
        Android.Graphics.Color _navigationBarColor;

        static View FindFocus(View view)
        {
            if (view.HasFocus)
            {
                return view;
            }
            if (view is ViewGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++)
                {
                    var found = FindFocus(group.GetChildAt(i));
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }

    [Register("android/view/WindowManager$LayoutParams", DoNotGenerateAcw = true)]
    public partial class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams()
            : base(MatchParent, MatchParent)
        {
        }

        public WindowManagerFlags Flags { get; set; }

        public GravityFlags Gravity { get; set; }

        // The style resource of the window's enter and exit animations.
        public int WindowAnimations { get; set; }

        // Margins as fractions of the screen's width and height.
        public float HorizontalMargin { get; set; }

        public float VerticalMargin { get; set; }

    }

    // Builds the views of a layout from the app's compiled layout files (Content.Res.ResourceTable), as the
    // Android inflater does: each element becomes a view of its class made with (Context, IAttributeSet), with its
    // id, size and text, and its child elements become its children.
    [Register("android/view/LayoutInflater", DoNotGenerateAcw = true)]
    public class LayoutInflater : Java.Lang.Object
    {
        const string AndroidNs = "http://schemas.android.com/apk/res/android";
        static readonly string[] FrameworkNamespaces = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater From(Context context)
        {
            if (context == null)
            {
                throw new Java.Lang.NullPointerException("context");
            }
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var layout = Android.Content.Res.ResourceTable.FileOf(resource)
                ?? throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + resource.ToString("x"));
            var element = layout.Root;
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                {
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                }
                InflateChildren(element, root);
                return root;
            }
            var view = CreateView(element, root);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        View CreateView(System.Xml.Linq.XElement element, ViewGroup parent)
        {
            var type = ViewType(element.Name.LocalName);
            var attrs = new XmlAttributeSet(element);
            var constructor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            // Falls back to a (Context) constructor when there is no (Context, IAttributeSet) one;
            // Android's inflater requires the two-argument constructor and fails without it.
            var view = constructor != null
                ? (View)Invoke(constructor, Context, attrs)
                : (View)Invoke(type.GetConstructor(new[] { typeof(Context) }) ?? throw new InflateException("Binary XML file: Error inflating class " + element.Name.LocalName), Context);

            var id = attrs.Value("id");
            if (id != null)
            {
                view.Id = Reference(id);
            }
            int width = Size(attrs.Value("layout_width")), height = Size(attrs.Value("layout_height"));
            // Only layout_width and layout_height reach the layout parameters; margins, weight,
            // gravity and other layout_ attributes are not read, whereas Android builds them with
            // the parent's GenerateLayoutParams(attrs).
            view.LayoutParameters = parent != null ? parent.LayoutParamsOfSize(width, height) : new ViewGroup.LayoutParams(width, height);
            if (view is Android.Widget.LinearLayout linear && attrs.Value("orientation") != null)
            {
                linear.Orientation = attrs.Value("orientation") == "vertical" ? Android.Widget.Orientation.Vertical : Android.Widget.Orientation.Horizontal;
            }
            if (view is Android.Widget.TextView text)
            {
                if (attrs.Value("text") != null)
                {
                    text.Text = Text(attrs.Value("text"));
                }
                if (attrs.Value("hint") != null)
                {
                    text.Hint = Text(attrs.Value("hint"));
                }
            }
            if (view is Android.Widget.AbsListView list && attrs.Value("choiceMode") == "multipleChoice")
            {
                list.ChoiceMode = Android.Widget.ChoiceMode.Multiple;
            }
            if (view is ViewGroup group)
            {
                InflateChildren(element, group);
            }
            view.FinishInflate();
            return view;
        }

        void InflateChildren(System.Xml.Linq.XElement element, ViewGroup parent)
        {
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName == "include")
                {
                    // Attributes on the include element, such as id, layout_width and
                    // layout_height, are not applied to the included root, as Android applies
                    // them.
                    Inflate(Reference((string)child.Attribute("layout")), parent, true);
                    continue;
                }
                parent.AddView(CreateView(child, parent));
            }
        }

        static object Invoke(System.Reflection.ConstructorInfo constructor, params object[] arguments)
        {
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
            {
                throw new InflateException("Binary XML file: Error inflating class " + constructor.DeclaringType.FullName, e.InnerException);
            }
        }

        // A framework view by its short name; any other by its Java name: a bound class's [Register] name, or an app
        // class's namespace in lower case with its class name (dorvalin.android.core.views.custom.SearchEditText).
        static Type ViewType(string name)
        {
            lock (_types)
            {
                if (_types.TryGetValue(name, out var known))
                {
                    return known;
                }
                Type found = null;
                var types = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (System.Reflection.ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(t => t != null).ToArray();
                    }
                }).Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract).ToList();
                if (!name.Contains('.'))
                {
                    found = FrameworkNamespaces.Select(ns => typeof(View).Assembly.GetType(ns + name)).FirstOrDefault(t => t != null);
                }
                else
                {
                    found = types.FirstOrDefault(t => t.GetCustomAttributes(typeof(RegisterAttribute), false).OfType<RegisterAttribute>()
                            .Any(r => string.Equals(r.Name.Replace('/', '.'), name, StringComparison.OrdinalIgnoreCase)))
                        ?? types.FirstOrDefault(t => t.Namespace != null && string.Equals(t.Namespace + "." + t.Name, name, StringComparison.OrdinalIgnoreCase));
                }
                _types[name] = found ?? throw new InflateException("Binary XML file: Error inflating class " + name);
                return found;
            }
        }

        static int Size(string value)
        {
            switch (value)
            {
                case null:
                case "wrap_content":
                    return ViewGroup.LayoutParams.WrapContent;
                case "match_parent":
                case "fill_parent":
                    return ViewGroup.LayoutParams.MatchParent;
                default:
                    // Leading digits and dots are taken as pixels with no density scaling: "48dp"
                    // gives 48 and "12.6sp" gives 13, where Android converts dp and sp by the
                    // screen density; a reference such as "@dimen/x" leaves no digits and
                    // float.Parse throws FormatException.
                    var digits = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
                    return (int)Math.Round(float.Parse(digits, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        // "@id/name", "@+id/name", "@layout/name": the generated id of the resource.
        static int Reference(string value)
        {
            var parts = value.TrimStart('@', '+').Split('/');
            var id = Android.Content.Res.ResourceTable.IdOf(parts[0], parts[1]);
            return id != 0 ? id : throw new InflateException("Binary XML file: unknown resource " + value);
        }

        static string Text(string value)
        {
            if (value.StartsWith("@string/", StringComparison.Ordinal))
            {
                return Android.Content.Res.ResourceTable.ValueOf("string", value.Substring(8));
            }
            return value;
        }

        // The attributes of one element of a layout file, as the view's constructor receives them.
        internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
        {
            readonly System.Xml.Linq.XElement _element;

            public XmlAttributeSet(System.Xml.Linq.XElement element)
            {
                _element = element;
            }

            public string Value(string name)
            {
                return (string)_element.Attribute(System.Xml.Linq.XName.Get(name, AndroidNs));
            }

            // An attribute of the app's own (res-auto) or the android namespace, by its name.
            public string AnyValue(string name)
            {
                return (string)_element.Attributes().FirstOrDefault(a => a.Name.LocalName == name && (a.Name.NamespaceName == AndroidNs || a.Name.NamespaceName.StartsWith("http://schemas.android.com/apk/res", StringComparison.Ordinal)));
            }
        }
    }

    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message)
            : base(message)
        {
        }

        public InflateException(string message, System.Exception cause)
            : base(message + ": " + cause.Message)
        {
        }
    }
}
