// Stand-in for the Android host API: further view members the app's widget views call: layout change events,
// key events dispatched to a view (KeyPress handlers first, then OnKeyDown/OnKeyUp), the text-editor hooks of a
// view (input connection, editor info), configuration changes, a group's own layout parameters (checked when a
// child is added), the text key listeners and the key character map (the host's keyboard is a full one), the
// number a digit key gives, a linear layout's dividers, a list view's third constructor, int animations and
// java.lang.Integer, a view's pivot and a paint's path effect (dashes), delayed posts, generated view ids, state
// saving and cursor flags, clearing an image's colour filter, copying spans between texts, the date picker, a
// list's checked items and visible positions (the host shows every item), removing a child within layout,
// AppCompat's image button, runnables posted to a view and removed again before they run, a progress bar's
// indeterminate flag, an image's bound adjustment, a linear layout's divider, a list's checked positions
// (SparseBooleanArray), the tints of a progress bar and a seek bar's thumb, whether a list can scroll (it shows
// every item), recycler item touch listeners (asked before the
// recycler's children get a touch), the AndroidX gesture detector and AppCompat's edit text.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views.InputMethods;

namespace Android.Views
{
    public partial class View
    {
        public event EventHandler<LayoutChangeEventArgs> LayoutChange;

        public event EventHandler<KeyEventArgs> KeyPress;

        // Called from Layout with the old and the new bounds.
        void RaiseLayoutChange(int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
        {
            LayoutChange?.Invoke(this, new LayoutChangeEventArgs(left, top, right, bottom, oldLeft, oldTop, oldRight, oldBottom));
        }

        // A key for this view: its KeyPress handlers first; unhandled, OnKeyDown or OnKeyUp by the key's action.
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (KeyPress != null && Enabled)
            {
                var args = new KeyEventArgs(true, e.KeyCode, e);
                KeyPress(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            return e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
        }

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            return false;
        }

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            return false;
        }

        public virtual bool OnCheckIsTextEditor()
        {
            return false;
        }

        // A plain view gives the input method no connection.
        public virtual IInputConnection OnCreateInputConnection(EditorInfo outAttrs)
        {
            return null;
        }

        protected virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public class LayoutChangeEventArgs : EventArgs
        {
            public LayoutChangeEventArgs(int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
                OldLeft = oldLeft;
                OldTop = oldTop;
                OldRight = oldRight;
                OldBottom = oldBottom;
            }

            public int Left { get; }

            public int Top { get; }

            public int Right { get; }

            public int Bottom { get; }

            public int OldLeft { get; }

            public int OldTop { get; }

            public int OldRight { get; }

            public int OldBottom { get; }
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e)
            {
                Handled = handled;
                KeyCode = keyCode;
                Event = e;
            }

            public bool Handled { get; set; }

            public Keycode KeyCode { get; }

            public KeyEvent Event { get; }
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ImeFlags
    {
        None = 0,
        NoExtractUi = 0x10000000,
    }

    // What a text editor tells the input method about itself.
    [Register("android/view/inputmethod/EditorInfo", DoNotGenerateAcw = true)]
    public class EditorInfo : Java.Lang.Object
    {
        public Java.Lang.ICharSequence ActionLabel { get; set; }

        public Android.Text.InputTypes InputType { get; set; }

        public ImeFlags ImeOptions { get; set; }
    }

    [Register("android/view/inputmethod/InputConnection", "", "Android.Views.InputMethods.IInputConnectionInvoker")]
    public interface IInputConnection : IJavaObject
    {
        bool SendKeyEvent(KeyEvent e);
    }

    // Hands the keys an input method sends on to its view.
    [Register("android/view/inputmethod/BaseInputConnection", DoNotGenerateAcw = true)]
    public class BaseInputConnection : Java.Lang.Object, IInputConnection
    {
        readonly View _targetView;

        public BaseInputConnection(View targetView, bool fullEditor)
        {
            _targetView = targetView;
        }

        public virtual bool SendKeyEvent(KeyEvent e)
        {
            return _targetView.DispatchKeyEvent(e);
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        readonly List<IOnItemTouchListener> _itemTouchListeners = new List<IOnItemTouchListener>();
        IOnItemTouchListener _interceptingItemTouchListener;

        public void AddOnItemTouchListener(IOnItemTouchListener listener)
        {
            _itemTouchListeners.Add(listener);
        }

        public void RemoveOnItemTouchListener(IOnItemTouchListener listener)
        {
            _itemTouchListeners.Remove(listener);
            if (_interceptingItemTouchListener == listener)
            {
                _interceptingItemTouchListener = null;
            }
        }

        // The item touch listeners see a touch before the items do; the one that intercepts it gets the rest of the gesture.
        public override bool OnInterceptTouchEvent(Android.Views.MotionEvent e)
        {
            if (_interceptingItemTouchListener != null)
            {
                _interceptingItemTouchListener.OnTouchEvent(this, e);
                if (e.ActionMasked == Android.Views.MotionEventActions.Up || e.ActionMasked == Android.Views.MotionEventActions.Cancel)
                {
                    _interceptingItemTouchListener = null;
                }
                return true;
            }
            foreach (var listener in _itemTouchListeners.ToArray())
            {
                if (listener.OnInterceptTouchEvent(this, e))
                {
                    _interceptingItemTouchListener = e.ActionMasked == Android.Views.MotionEventActions.Up ? null : listener;
                    return true;
                }
            }
            return base.OnInterceptTouchEvent(e);
        }

        [Register("androidx/recyclerview/widget/RecyclerView$OnItemTouchListener", "", "AndroidX.RecyclerView.Widget.RecyclerView/IOnItemTouchListenerInvoker")]
        public interface IOnItemTouchListener : IJavaObject
        {
            bool OnInterceptTouchEvent(RecyclerView recyclerView, Android.Views.MotionEvent e);

            void OnTouchEvent(RecyclerView recyclerView, Android.Views.MotionEvent e);

            void OnRequestDisallowInterceptTouchEvent(bool disallowIntercept);
        }

        [Register("androidx/recyclerview/widget/RecyclerView$SimpleOnItemTouchListener", DoNotGenerateAcw = true)]
        public class SimpleOnItemTouchListener : Java.Lang.Object, IOnItemTouchListener
        {
            public virtual bool OnInterceptTouchEvent(RecyclerView recyclerView, Android.Views.MotionEvent e)
            {
                return false;
            }

            public virtual void OnTouchEvent(RecyclerView recyclerView, Android.Views.MotionEvent e)
            {
            }

            public virtual void OnRequestDisallowInterceptTouchEvent(bool disallowIntercept)
            {
            }
        }
    }
}

namespace AndroidX.Core.View
{
    // The compat gesture detector: the platform one under the AndroidX name.
    [Register("androidx/core/view/GestureDetectorCompat", DoNotGenerateAcw = true)]
    public class GestureDetectorCompat : Java.Lang.Object
    {
        readonly Android.Views.GestureDetector _detector;

        public GestureDetectorCompat(Context context, Android.Views.GestureDetector.IOnGestureListener listener)
        {
            _detector = new Android.Views.GestureDetector(context, listener);
        }

        public bool OnTouchEvent(Android.Views.MotionEvent e)
        {
            return _detector.OnTouchEvent(e);
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    [Register("androidx/appcompat/widget/AppCompatEditText", DoNotGenerateAcw = true)]
    public class AppCompatEditText : Android.Widget.EditText
    {
        public AppCompatEditText(Context context)
            : base(context)
        {
        }

        public AppCompatEditText(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public AppCompatEditText(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected AppCompatEditText(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}

namespace Android.Views
{
    public enum KeyboardType
    {
        Numeric = 1,
        Predictive = 2,
        Alpha = 3,
        Full = 4,
        SpecialFunction = 5,
    }

    [Register("android/view/KeyCharacterMap", DoNotGenerateAcw = true)]
    public class KeyCharacterMap : Java.Lang.Object
    {
        internal static readonly KeyCharacterMap Host = new KeyCharacterMap();

        public KeyboardType KeyboardType => KeyboardType.Full;
    }

    public partial class KeyEvent
    {
        public KeyCharacterMap KeyCharacterMap => KeyCharacterMap.Host;
    }

    public abstract partial class ViewGroup
    {
        protected virtual bool CheckLayoutParams(LayoutParams p)
        {
            return p != null;
        }

        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new LayoutParams(Context, attrs);
        }

        protected virtual LayoutParams GenerateLayoutParams(LayoutParams p)
        {
            return p;
        }

        // What a child added with the given parameters keeps: parameters of another kind are turned into this group's.
        internal LayoutParams CheckedLayoutParams(LayoutParams p)
        {
            return CheckLayoutParams(p) ? p : GenerateLayoutParams(p);
        }
    }
}

namespace Android.Text.Method
{
    [Register("android/text/method/TextKeyListener", DoNotGenerateAcw = true)]
    public class TextKeyListener : BaseKeyListener
    {
        public enum Capitalize
        {
            None = 0,
            Sentences = 1,
            Words = 2,
            Characters = 3,
        }

        public override InputTypes InputType => InputTypes.ClassText;
    }

    [Register("android/text/method/QwertyKeyListener", DoNotGenerateAcw = true)]
    public class QwertyKeyListener : BaseKeyListener
    {
        static readonly System.Collections.Concurrent.ConcurrentDictionary<(bool, TextKeyListener.Capitalize), QwertyKeyListener> _instances =
            new System.Collections.Concurrent.ConcurrentDictionary<(bool, TextKeyListener.Capitalize), QwertyKeyListener>();

        readonly TextKeyListener.Capitalize _capitalize;

        QwertyKeyListener(TextKeyListener.Capitalize capitalize)
        {
            _capitalize = capitalize;
        }

        public static QwertyKeyListener GetInstance(bool autoText, TextKeyListener.Capitalize cap)
        {
            return _instances.GetOrAdd((autoText, cap), key => new QwertyKeyListener(key.Item2));
        }

        public override InputTypes InputType => InputTypes.ClassText | CapitalizeFlags(_capitalize);

        internal static InputTypes CapitalizeFlags(TextKeyListener.Capitalize capitalize)
        {
            switch (capitalize)
            {
                case TextKeyListener.Capitalize.Characters:
                    return InputTypes.TextFlagCapCharacters;
                case TextKeyListener.Capitalize.Words:
                    return InputTypes.TextFlagCapWords;
                case TextKeyListener.Capitalize.Sentences:
                    return InputTypes.TextFlagCapSentences;
                default:
                    return 0;
            }
        }
    }

    [Register("android/text/method/MultiTapKeyListener", DoNotGenerateAcw = true)]
    public class MultiTapKeyListener : BaseKeyListener
    {
        static readonly System.Collections.Concurrent.ConcurrentDictionary<(bool, TextKeyListener.Capitalize), MultiTapKeyListener> _instances =
            new System.Collections.Concurrent.ConcurrentDictionary<(bool, TextKeyListener.Capitalize), MultiTapKeyListener>();

        readonly TextKeyListener.Capitalize _capitalize;

        MultiTapKeyListener(TextKeyListener.Capitalize capitalize)
        {
            _capitalize = capitalize;
        }

        public static MultiTapKeyListener GetInstance(bool autoText, TextKeyListener.Capitalize cap)
        {
            return _instances.GetOrAdd((autoText, cap), key => new MultiTapKeyListener(key.Item2));
        }

        public override InputTypes InputType => InputTypes.ClassText | QwertyKeyListener.CapitalizeFlags(_capitalize);
    }
}

namespace Android.Views
{
    public partial class KeyEvent
    {
        // The digit a number key stands for; other keys give none.
        public char Number => KeyCode >= Keycode.Num0 && KeyCode <= Keycode.Num9 ? (char)('0' + (KeyCode - Keycode.Num0)) : '\0';
    }
}

namespace Android.Widget
{
    [Flags]
    public enum ShowDividers
    {
        None = 0,
        Beginning = 1,
        Middle = 2,
        End = 4,
    }

    public partial class LinearLayout
    {
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        // Where dividers go between the children; the host draws none.
        public ShowDividers ShowDividers { get; set; }
    }

    public partial class ListView
    {
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs)
        {
        }
    }
}

namespace Android.Animation
{
    public partial class ValueAnimator
    {
        bool _intValues;

        // Animates between whole numbers: the animated value is a java.lang.Integer.
        public void SetIntValues(params int[] values)
        {
            SetFloatValues(Array.ConvertAll(values ?? new int[0], value => (float)value));
            _intValues = true;
        }
    }
}

namespace Java.Lang
{
    [Register("java/lang/Integer", DoNotGenerateAcw = true)]
    public sealed partial class Integer : Object
    {
        public Integer(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }

    public partial class Object
    {
        public static explicit operator int(Object value) => value is Integer number ? number.Value : throw new ClassCastException(value?.GetType().Name + " cannot be cast to java.lang.Integer");
    }
}

namespace Android.Views
{
    public partial class View
    {
        // The point scaling and rotation go around; by default the view's centre.
        public float PivotX
        {
            get => _pivotX ?? Width / 2f;
            set => _pivotX = value;
        }

        public float PivotY
        {
            get => _pivotY ?? Height / 2f;
            set => _pivotY = value;
        }

        float? _pivotX;
        float? _pivotY;
    }
}

namespace Android.Graphics
{
    [Register("android/graphics/PathEffect", DoNotGenerateAcw = true)]
    public class PathEffect : Java.Lang.Object
    {
    }

    // Strokes drawn as dashes: the intervals alternate between drawn and skipped lengths.
    [Register("android/graphics/DashPathEffect", DoNotGenerateAcw = true)]
    public class DashPathEffect : PathEffect
    {
        public DashPathEffect(float[] intervals, float phase)
        {
            Intervals = (float[])intervals.Clone();
            Phase = phase;
        }

        public float[] Intervals { get; }

        public float Phase { get; }
    }

    public partial class Paint
    {
        public PathEffect PathEffect { get; private set; }

        public PathEffect SetPathEffect(PathEffect effect)
        {
            PathEffect = effect;
            return effect;
        }
    }
}

namespace Android.Views
{
    public partial class View
    {
        static int _nextGeneratedId = 1;

        // Ids for views made in code: counted up from 1, below the app's resource ids (0x7F......).
        public static int GenerateViewId()
        {
            return System.Threading.Interlocked.Increment(ref _nextGeneratedId) - 1;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            return new Android.OS.Handler(Android.OS.Looper.MainLooper).PostDelayed(action, delayMillis);
        }

        // The host has no touch mode: focus is requested as by RequestFocus.
        public bool RequestFocusFromTouch()
        {
            return RequestFocus();
        }

        // Whether the view keeps its state (e.g. the typed text) across the activity's recreation.
        public bool SaveEnabled { get; set; } = true;
    }
}

namespace Android.Widget
{
    public partial class TextView
    {
        public bool CursorVisible { get; private set; } = true;

        public void SetCursorVisible(bool visible)
        {
            CursorVisible = visible;
        }
    }

    public partial class EditText
    {
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Focusable = true;
        }

        public bool HasSelection => SelectionStart != SelectionEnd;
    }

    public partial class ImageView
    {
        public void ClearColorFilter()
        {
            SetColorFilter((Android.Graphics.ColorFilter)null);
        }
    }
}

namespace Android.Content.Res
{
    public partial class Resources
    {
        public virtual ColorStateList GetColorStateList(int id)
        {
            return GetColorStateList(id, null);
        }
    }
}

namespace Android.Text
{
    public static partial class TextUtils
    {
        // The spans of the source's range [start, end), placed in the destination from destinationOffset on.
        public static void CopySpansFrom(ISpanned source, int start, int end, Java.Lang.Class kind, ISpannable destination, int destinationOffset)
        {
            if (!(source is SpannedText spanned))
            {
                return;
            }
            foreach (var span in System.Linq.Enumerable.ToArray(spanned.SpanList))
            {
                if (span.End <= start || span.Start >= end)
                {
                    continue;
                }
                int spanStart = Math.Max(span.Start, start) - start + destinationOffset;
                int spanEnd = Math.Min(span.End, end) - start + destinationOffset;
                destination.SetSpan(span.Span, spanStart, Math.Min(spanEnd, destination.Length()), span.Flags);
            }
        }
    }
}

namespace Android.Widget
{
    // A date: year, zero-based month and day; a changed date is told to the listener, kept within MinDate/MaxDate.
    [Register("android/widget/DatePicker", DoNotGenerateAcw = true)]
    public class DatePicker : FrameLayout
    {
        DateTime _date = DateTime.Today;
        IOnDateChangedListener _listener;
        long _minDate = long.MinValue;
        long _maxDate = long.MaxValue;

        public DatePicker(Context context)
            : base(context)
        {
        }

        public DatePicker(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public int Year => _date.Year;

        public int Month => _date.Month - 1;

        public int DayOfMonth => _date.Day;

        // Milliseconds since 1970-01-01 (UTC), as Android gives them.
        public long MinDate
        {
            get => _minDate;
            set
            {
                _minDate = value;
                Clamp();
            }
        }

        public long MaxDate
        {
            get => _maxDate;
            set
            {
                _maxDate = value;
                Clamp();
            }
        }

        // Sets the date without telling the listener, then listens for changes.
        public void Init(int year, int monthOfYear, int dayOfMonth, IOnDateChangedListener onDateChangedListener)
        {
            _date = new DateTime(year, monthOfYear + 1, dayOfMonth);
            Clamp();
            _listener = onDateChangedListener;
        }

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            var date = new DateTime(year, month + 1, dayOfMonth);
            if (date == _date)
            {
                return;
            }
            _date = date;
            Clamp();
            _listener?.OnDateChanged(this, Year, Month, DayOfMonth);
        }

        void Clamp()
        {
            long millis = (long)(_date - DateTime.UnixEpoch).TotalMilliseconds;
            if (millis < _minDate)
            {
                _date = DateTime.UnixEpoch.AddMilliseconds(_minDate).Date;
            }
            else if (millis > _maxDate)
            {
                _date = DateTime.UnixEpoch.AddMilliseconds(_maxDate).Date;
            }
        }

        [Register("android/widget/DatePicker$OnDateChangedListener", "", "Android.Widget.DatePicker/IOnDateChangedListenerInvoker")]
        public interface IOnDateChangedListener : IJavaObject
        {
            void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth);
        }
    }
}

namespace Android.Widget
{
    public abstract partial class AbsListView
    {
        readonly HashSet<int> _checkedPositions = new HashSet<int>();

        // The host shows every item, so all of them are visible.
        public int FirstVisiblePosition => ChildCount > 0 ? 0 : AdapterView.InvalidPosition;

        public int LastVisiblePosition => ChildCount - 1;

        // The checked item of a single choice list.
        public int CheckedItemPosition => ChoiceMode == ChoiceMode.Single && _checkedPositions.Count == 1 ? System.Linq.Enumerable.First(_checkedPositions) : AdapterView.InvalidPosition;

        public bool IsItemChecked(int position) => _checkedPositions.Contains(position);

        // The positions checked in a multiple choice list (null for a list without choices).
        public Android.Util.SparseBooleanArray CheckedItemPositions
        {
            get
            {
                if (ChoiceMode == ChoiceMode.None)
                {
                    return null;
                }
                var positions = new Android.Util.SparseBooleanArray();
                foreach (var position in _checkedPositions)
                {
                    positions.Put(position, true);
                }
                return positions;
            }
        }

        // Checking marks the item's view activated; a single choice list keeps one checked item.
        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.None)
            {
                return;
            }
            if (value && ChoiceMode == ChoiceMode.Single)
            {
                _checkedPositions.Clear();
            }
            if (value)
            {
                _checkedPositions.Add(position);
            }
            else
            {
                _checkedPositions.Remove(position);
            }
            for (int i = 0; i < ChildCount; i++)
            {
                GetChildAt(i).Activated = _checkedPositions.Contains(i);
            }
        }
    }

    public partial class ListView
    {
        // Every item shows on the host, so only the selection moves.
        public void SetSelectionFromTop(int position, int y)
        {
            SetSelection(position);
        }
    }
}

namespace Android.Views
{
    public abstract partial class ViewGroup
    {
        public void RemoveAllViewsInLayout()
        {
            var children = _children.ToArray();
            _children.Clear();
            foreach (var child in children)
            {
                Detach(child);
            }
        }

        public void RemoveViewInLayout(View view)
        {
            int index = -1;
            for (int i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) == view)
                {
                    index = i;
                    break;
                }
            }
            if (index >= 0)
            {
                _children.RemoveAt(index);
                Detach(view);
            }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    [Register("androidx/appcompat/widget/AppCompatImageButton", DoNotGenerateAcw = true)]
    public class AppCompatImageButton : Android.Widget.ImageButton
    {
        public AppCompatImageButton(Context context)
            : base(context)
        {
        }

        public AppCompatImageButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }
}

namespace Android.Views
{
    public partial class View
    {
        readonly HashSet<Java.Lang.IRunnable> _postedRunnables = new HashSet<Java.Lang.IRunnable>();

        // Runs on the main looper after the delay unless RemoveCallbacks took it back first.
        public bool PostDelayed(Java.Lang.IRunnable action, long delayMillis)
        {
            lock (_postedRunnables)
            {
                _postedRunnables.Add(action);
            }
            return PostDelayed(() =>
            {
                bool stillPosted;
                lock (_postedRunnables)
                {
                    stillPosted = _postedRunnables.Remove(action);
                }
                if (stillPosted)
                {
                    action.Run();
                }
            }, delayMillis);
        }

        public bool RemoveCallbacks(Java.Lang.IRunnable action)
        {
            lock (_postedRunnables)
            {
                _postedRunnables.Remove(action);
            }
            return true;
        }
    }
}

namespace Android.Util
{
    // Booleans by int key, kept in key order.
    [Register("android/util/SparseBooleanArray", DoNotGenerateAcw = true)]
    public class SparseBooleanArray : Java.Lang.Object
    {
        readonly SortedList<int, bool> _values = new SortedList<int, bool>();

        public void Put(int key, bool value) => _values[key] = value;

        public bool Get(int key) => _values.TryGetValue(key, out var value) && value;

        public int Size() => _values.Count;

        public int KeyAt(int index) => _values.Keys[index];

        public bool ValueAt(int index) => _values.Values[index];
    }
}

namespace Android.Widget
{
    public partial class ProgressBar
    {
        // An indeterminate bar shows activity without progress.
        public bool Indeterminate { get; set; }
    }

    public partial class ImageView
    {
        public bool AdjustViewBounds { get; private set; }

        public void SetAdjustViewBounds(bool adjustViewBounds)
        {
            AdjustViewBounds = adjustViewBounds;
        }
    }

    public partial class LinearLayout
    {
        // Drawn between the children where ShowDividers says; the host draws none.
        public Android.Graphics.Drawables.Drawable DividerDrawable { get; private set; }

        public void SetDividerDrawable(Android.Graphics.Drawables.Drawable divider)
        {
            DividerDrawable = divider;
        }
    }
}

namespace Android.Widget
{
    public partial class ProgressBar
    {
        public Android.Content.Res.ColorStateList ProgressTintList { get; set; }

        public Android.Content.Res.ColorStateList ProgressBackgroundTintList { get; set; }
    }

    public partial class SeekBar
    {
        public Android.Content.Res.ColorStateList ThumbTintList { get; set; }
    }

    public abstract partial class AbsListView
    {
        // Every item shows on the host: there is nothing to scroll to.
        public bool CanScrollList(int direction)
        {
            return false;
        }
    }
}
