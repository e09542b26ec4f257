// Stand-in for the Android host API: window flags (SystemUiFlags on the decor view), the soft keyboard
// (InputMethodManager: no on-screen keyboard on the host, so showing and hiding it only report success), window
// tokens (IBinder), gesture detection (GestureDetector: a fling is a down and an up in quick succession), android.R
// ids, Point and Insets, java.lang.Thread and Runnable, frame animations (AnimationDrawable, BitmapDrawable).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        LowProfile = 1,
        HideNavigation = 2,
        Fullscreen = 4,
        LightNavigationBar = 16,
        LayoutStable = 256,
        LayoutHideNavigation = 512,
        LayoutFullscreen = 1024,
        Immersive = 2048,
        ImmersiveSticky = 4096,
        LightStatusBar = 8192,
    }

    public partial class View
    {
        public virtual SystemUiFlags SystemUiVisibility { get; set; }

        // The token of the window the view is attached to; null while detached.
        public Android.OS.IBinder WindowToken => IsAttachedToWindow ? WindowBinder.Instance : null;

        /// <summary>
        /// Every attached view gets this one token, whatever window holds it; Android gives each
        /// window its own.
        /// </summary>
        sealed class WindowBinder : Java.Lang.Object, Android.OS.IBinder
        {
            public static readonly WindowBinder Instance = new WindowBinder();
        }
    }

    // Tells flings (a down and an up, with the speed between them) and taps to its listener.
    [Register("android/view/GestureDetector", DoNotGenerateAcw = true)]
    public partial class GestureDetector : Java.Lang.Object
    {
        readonly IOnGestureListener _listener;
        MotionEvent _down;

        public GestureDetector(IOnGestureListener listener)
        {
            _listener = listener;
        }

        public GestureDetector(Context context, IOnGestureListener listener)
            : this(listener)
        {
        }

        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    _down = e;
                    DownForDoubleTap(e);
                    return _listener.OnDown(e);
                case MotionEventActions.Up when _down != null:
                    var down = _down;
                    _down = null;
                    // Elapsed time is clamped to at least 1 ms, and speed is in pixels per second:
                    // a move of 100 px in 200 ms gives 100 / 0.2 = 500.
                    float seconds = Math.Max(1, e.EventTime - down.DownTime) / 1000f;
                    float vx = (e.GetX() - down.GetX()) / seconds, vy = (e.GetY() - down.GetY()) / seconds;
                    // A tap is an up within 8 px of its down on both axes, a fixed distance where
                    // Android uses the device's touch slop.
                    if (Math.Abs(e.GetX() - down.GetX()) < 8 && Math.Abs(e.GetY() - down.GetY()) < 8)
                    {
                        if (TapHandled(down, e))
                        {
                            return true;
                        }
                        return _listener.OnSingleTapUp(e);
                    }
                    // Every other up is a fling however slow, where Android asks for the minimum
                    // fling velocity; OnLongPress is never called here.
                    return _listener.OnFling(down, e, vx, vy);
                default:
                    return false;
            }
        }

        [Register("android/view/GestureDetector$OnGestureListener", "", "Android.Views.GestureDetector/IOnGestureListenerInvoker")]
        public interface IOnGestureListener : IJavaObject
        {
            bool OnDown(MotionEvent e);

            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);

            bool OnSingleTapUp(MotionEvent e);

            void OnLongPress(MotionEvent e);
        }

        [Register("android/view/GestureDetector$SimpleOnGestureListener", DoNotGenerateAcw = true)]
        public partial class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public virtual bool OnDown(MotionEvent e) => false;

            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;

            public virtual bool OnSingleTapUp(MotionEvent e) => false;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ShowFlags
    {
        None = 0,
        Implicit = 1,
        Forced = 2,
    }

    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    [Register("android/view/inputmethod/InputMethodManager", DoNotGenerateAcw = true)]
    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// The flags are ignored, and the only check is for a non-null view.
        /// </summary>
        public bool ShowSoftInput(Android.Views.View view, ShowFlags flags) => view != null;

        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
    }
}

namespace Android.OS
{
    [Register("android/os/IBinder", "", "Android.OS.IBinderInvoker")]
    public interface IBinder : IJavaObject
    {
    }
}

namespace Android
{
    // android.R: the framework's own resource ids.
    public static partial class Resource
    {
        public static class Id
        {
            public const int Content = 16908290;
        }

        public static class Color
        {
            public const int Transparent = 17170445;
        }
    }
}

namespace Android.Graphics
{
    [Register("android/graphics/Point", DoNotGenerateAcw = true)]
    public class Point : Java.Lang.Object
    {
        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }
    }

    [Register("android/graphics/Insets", DoNotGenerateAcw = true)]
    public sealed class Insets : Java.Lang.Object
    {
        Insets(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }

        public int Top { get; }

        public int Right { get; }

        public int Bottom { get; }

        public static Insets Of(int left, int top, int right, int bottom) => new Insets(left, top, right, bottom);

        public static Insets None { get; } = new Insets(0, 0, 0, 0);
    }
}

namespace Android.Graphics.Drawables
{
    [Register("android/graphics/drawable/BitmapDrawable", DoNotGenerateAcw = true)]
    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
            : this(bitmap)
        {
        }

        public Bitmap Bitmap { get; }
    }

    // Frames shown one after another, each for its duration.
    [Register("android/graphics/drawable/AnimationDrawable", DoNotGenerateAcw = true)]
    public partial class AnimationDrawable : Drawable
    {
        readonly List<(Drawable Frame, int Duration)> _frames = new List<(Drawable, int)>();

        public bool OneShot { get; set; }

        public int NumberOfFrames => _frames.Count;

        public bool IsVisible { get; private set; }

        public void AddFrame(Drawable frame, int duration)
        {
            lock (_frames)
            {
                _frames.Add((frame, duration));
            }
        }

        public Drawable GetFrame(int index)
        {
            lock (_frames)
            {
                return _frames[index].Frame;
            }
        }

        public int GetDuration(int index)
        {
            lock (_frames)
            {
                return _frames[index].Duration;
            }
        }

        /// <summary>
        /// Only the flag changes: restart is ignored and no frame is reset or scheduled, unlike
        /// Android.
        /// </summary>
        public virtual bool SetVisible(bool visible, bool restart)
        {
            bool changed = IsVisible != visible;
            IsVisible = visible;
            return changed;
        }
    }
}

namespace Java.Lang
{
    [Register("java/lang/Runnable", DoNotGenerateAcw = true)]
    public sealed class Runnable : Object, IRunnable
    {
        readonly Action _action;

        public Runnable(Action action)
        {
            _action = action;
        }

        public void Run() => _action();
    }

    [Register("java/lang/Thread", DoNotGenerateAcw = true)]
    public class Thread : Object
    {
        readonly IRunnable _runnable;
        System.Threading.Thread _thread;

        public Thread(IRunnable runnable)
        {
            _runnable = runnable;
        }

        public void Start()
        {
            // A background thread, so it does not keep the process alive, while a Java thread is
            // non-daemon by default.
            _thread = new System.Threading.Thread(() => _runnable.Run()) { IsBackground = true };
            _thread.Start();
        }

        // Waits until the thread's run has ended.
        public void Join()
        {
            _thread?.Join();
        }

        public static void Sleep(long millis)
        {
            System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(millis));
        }
    }
}

namespace Android.Views
{
    public partial class View
    {
        // The top view of the hierarchy the view belongs to.
        public View RootView
        {
            get
            {
                View view = this;
                while (view.Parent is View parent)
                {
                    view = parent;
                }
                return view;
            }
        }

        // The view's own area in its own coordinates.
        public void GetDrawingRect(Android.Graphics.Rect outRect)
        {
            // Always starts at 0,0, where Android offsets the rectangle by the view's scroll
            // position.
            outRect.Set(0, 0, Width, Height);
        }
    }

    public abstract partial class ViewGroup
    {
        // The direct child that has or holds the focus.
        public View FocusedChild
        {
            get
            {
                for (int i = 0; i < ChildCount; i++)
                {
                    var child = GetChildAt(i);
                    if (child.HasFocus || child is ViewGroup group && group.FocusedChild != null)
                    {
                        return child;
                    }
                }
                return null;
            }
        }

        // A group that holds the focus in a descendant clears it there (as on Android).
        public override void ClearFocus()
        {
            var focused = FocusedChild;
            if (focused == null)
            {
                base.ClearFocus();
                return;
            }
            focused.ClearFocus();
        }

        // Moves the rectangle from the descendant's coordinates into this group's.
        public void OffsetDescendantRectToMyCoords(View descendant, Android.Graphics.Rect rect)
        {
            for (var view = descendant; view != null && view != this; view = view.Parent as View)
            {
                // Only Left and Top are added, with no scroll offsets; a view outside this group
                // is walked up to the root, where Android throws.
                rect.Offset(view.Left, view.Top);
            }
        }
    }

    [Register("android/view/ViewConfiguration", DoNotGenerateAcw = true)]
    public partial class ViewConfiguration : Java.Lang.Object
    {
        // Milliseconds a press lasts before it counts as long.
        public static int LongPressTimeout => 400;

        // How long a touch may stay down and still be a tap.
        public static int TapTimeout => 100;
    }
}

namespace Android.Graphics.Drawables
{
    public partial class AnimationDrawable
    {
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Only the flag flips: no frame is ever advanced, unlike Android, which steps through the
        /// frames.
        /// </summary>
        public void Start() => IsRunning = true;

        public void Stop() => IsRunning = false;
    }
}

namespace Android.Content.Res
{
    // The app's assets (Assets/ folder); the Android parts ship none, so every asset is missing.
    [Register("android/content/res/AssetManager", DoNotGenerateAcw = true)]
    public sealed class AssetManager : Java.Lang.Object
    {
        internal AssetManager()
        {
        }

        public System.IO.Stream Open(string fileName) => throw new Java.IO.FileNotFoundException(fileName);
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        static readonly Android.Content.Res.AssetManager _assets = new Android.Content.Res.AssetManager();

        public virtual Android.Content.Res.AssetManager Assets => _assets;
    }
}

namespace Android.Graphics
{
    public partial class Typeface
    {
        // A font file of the app's assets: none ship with the app, so this fails as for a missing file.
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
        {
            mgr.Open(path).Dispose();
            return Create(path, TypefaceStyle.Normal);
        }
    }
}
