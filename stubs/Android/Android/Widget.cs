// Stand-in for the Android host API: android.widget (FrameLayout, LinearLayout, RelativeLayout, ScrollView, TextView, EditText, Button, CompoundButton, CheckBox, ImageView, ImageButton, ProgressBar, SeekBar); a widget keeps its text, state and listeners.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public enum LayoutRules
    {
        LeftOf = 0,
        RightOf = 1,
        Above = 2,
        Below = 3,
        AlignBaseline = 4,
        AlignLeft = 5,
        AlignTop = 6,
        AlignRight = 7,
        AlignBottom = 8,
        AlignParentLeft = 9,
        AlignParentTop = 10,
        AlignParentRight = 11,
        AlignParentBottom = 12,
        CenterInParent = 13,
        CenterHorizontal = 14,
        CenterVertical = 15,
    }

    // The stand-in layouts place each child at its measured size inside the padding; there is no screen to fit.
    [Register("android/widget/FrameLayout", DoNotGenerateAcw = true)]
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context)
            : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        // Each child is measured against this frame: match_parent takes its size, wrap_content at most that, a fixed size its own.
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                child.Measure(ChildSpec(widthMeasureSpec, MeasuredWidth, child.LayoutParameters?.Width ?? ViewGroup.LayoutParams.WrapContent),
                    ChildSpec(heightMeasureSpec, MeasuredHeight, child.LayoutParameters?.Height ?? ViewGroup.LayoutParams.WrapContent));
            }
        }

        /// <summary>
        /// Unlike ViewGroup.getChildMeasureSpec in Android, this stub does not subtract padding or
        /// margins. A match_parent or wrap_content child is handed this layout's whole measured
        /// width or height.
        /// </summary>
        internal static int ChildSpec(int spec, int size, int childSize)
        {
            if (childSize >= 0 || MeasureSpec.GetMode(spec) == MeasureSpecMode.Unspecified)
            {
                return MeasureSpec.MakeMeasureSpec(Math.Max(childSize, 0), childSize >= 0 ? MeasureSpecMode.Exactly : MeasureSpecMode.Unspecified);
            }
            return MeasureSpec.MakeMeasureSpec(size, childSize == ViewGroup.LayoutParams.MatchParent ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost);
        }

        /// <summary>
        /// Unlike Android's FrameLayout, which honors gravity and margins and skips Gone children,
        /// this stub ignores the child's gravity and margins and lays out Gone children too.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                child.Layout(PaddingLeft, PaddingTop, PaddingLeft + child.MeasuredWidth, PaddingTop + child.MeasuredHeight);
            }
        }

        [Register("android/widget/FrameLayout$LayoutParams", DoNotGenerateAcw = true)]
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public LayoutParams(int width, int height, GravityFlags gravity)
                : base(width, height)
            {
                Gravity = gravity;
            }

            public LayoutParams(ViewGroup.LayoutParams source)
                : base(source)
            {
            }

            public GravityFlags Gravity { get; set; }
        }
    }

    [Register("android/widget/LinearLayout", DoNotGenerateAcw = true)]
    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context)
            : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual Orientation Orientation { get; set; }

        public virtual GravityFlags Gravity { get; set; }

        public void SetGravity(GravityFlags gravity)
        {
            Gravity = gravity;
        }

        /// <summary>
        /// Unlike Android's LinearLayout, which applies weight, gravity and margins, this stub
        /// stacks the children at their plain measured sizes starting at the padding corner.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int x = PaddingLeft;
            int y = PaddingTop;
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone)
                {
                    continue;
                }
                child.Layout(x, y, x + child.MeasuredWidth, y + child.MeasuredHeight);
                if (Orientation == Orientation.Vertical)
                {
                    y += child.MeasuredHeight;
                }
                else
                {
                    x += child.MeasuredWidth;
                }
            }
        }

        [Register("android/widget/LinearLayout$LayoutParams", DoNotGenerateAcw = true)]
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight)
                : base(width, height)
            {
                Weight = weight;
            }

            public LayoutParams(ViewGroup.LayoutParams source)
                : base(source)
            {
            }

            public float Weight { get; set; }

            public GravityFlags Gravity { get; set; }
        }
    }

    [Register("android/widget/RelativeLayout", DoNotGenerateAcw = true)]
    public partial class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context)
            : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        // The children are measured as a frame's (the rules are not followed): match_parent takes this layout's size.
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                child.Measure(FrameLayout.ChildSpec(widthMeasureSpec, MeasuredWidth, child.LayoutParameters?.Width ?? ViewGroup.LayoutParams.WrapContent),
                    FrameLayout.ChildSpec(heightMeasureSpec, MeasuredHeight, child.LayoutParameters?.Height ?? ViewGroup.LayoutParams.WrapContent));
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                child.Layout(PaddingLeft, PaddingTop, PaddingLeft + child.MeasuredWidth, PaddingTop + child.MeasuredHeight);
            }
        }

        [Register("android/widget/RelativeLayout$LayoutParams", DoNotGenerateAcw = true)]
        public new class LayoutParams : MarginLayoutParams
        {
            readonly Dictionary<LayoutRules, int> _rules = new Dictionary<LayoutRules, int>();

            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source)
                : base(source)
            {
            }

            public void AddRule(LayoutRules verb)
            {
                _rules[verb] = -1;
            }

            public void AddRule(LayoutRules verb, int subject)
            {
                _rules[verb] = subject;
            }

            public void RemoveRule(LayoutRules verb)
            {
                _rules.Remove(verb);
            }

        }
    }

    [Register("android/widget/ScrollView", DoNotGenerateAcw = true)]
    public partial class ScrollView : FrameLayout
    {
        public ScrollView(Context context)
            : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    [Register("android/widget/TextView", DoNotGenerateAcw = true)]
    public partial class TextView : View
    {
        string _text = string.Empty;

        public TextView(Context context)
            : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public Java.Lang.ICharSequence TextFormatted
        {
            get { return new Java.Lang.String(Text); }
            set { Text = value?.ToString(); }
        }

        public virtual string Text
        {
            get { return _text; }
            set
            {
                var before = _text;
                _text = value ?? string.Empty;
                TextChanged?.Invoke(this, new TextChangedEventArgs(_text, 0, before.Length, _text.Length));
            }
        }

        public virtual string Hint { get; set; }

        public virtual Android.Text.Method.IKeyListener KeyListener { get; set; }

        public virtual Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }

        public virtual Android.Text.Method.IMovementMethod MovementMethod { get; set; }

        // In pixels, as Android reports it.
        public virtual float TextSize { get; set; } = 14f;

        public virtual GravityFlags Gravity { get; set; }

        public virtual InputTypes InputType { get; set; }

        public virtual ImeAction ImeOptions { get; set; }

        public virtual TextUtils.TruncateAt Ellipsize { get; set; }

        /// <summary>
        /// TextColors stays null until SetTextColor is called, unlike Android, where a TextView
        /// starts with a non-null default color list.
        /// </summary>
        public ColorStateList TextColors { get; private set; }

        int _maxLines = int.MaxValue;

        public void SetText(string text)
        {
            Text = text;
        }

        public void SetTextColor(Color color)
        {
            TextColors = ColorStateList.ValueOf(color);
        }

        public void SetTextColor(ColorStateList colors)
        {
            // A null list throws ArgumentNullException in this stub, where Android throws
            // NullPointerException.
            TextColors = colors ?? throw new ArgumentNullException(nameof(colors));
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSize = TypedValue.ApplyDimension(unit, size, Context?.Resources?.DisplayMetrics ?? new DisplayMetrics());
        }

        public virtual void SetMaxLines(int maxLines)
        {
            _maxLines = maxLines;
        }

        /// <summary>
        /// This stub sets only the private line limit. Android's setSingleLine also switches the
        /// input type and the transformation method.
        /// </summary>
        public void SetSingleLine(bool singleLine)
        {
            _maxLines = singleLine ? 1 : int.MaxValue;
        }

        /// <summary>
        /// This stub only raises EditorAction, with no key event. When no listener handles the
        /// action, Android also moves focus for Next and closes the keyboard for Done.
        /// </summary>
        public void OnEditorAction(ImeAction actionCode)
        {
            EditorAction?.Invoke(this, new EditorActionEventArgs(false, actionCode, null));
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }

            public ImeAction ActionId { get; }

            public KeyEvent Event { get; }
        }
    }

    [Register("android/widget/EditText", DoNotGenerateAcw = true)]
    public partial class EditText : TextView
    {
        public EditText(Context context)
            : base(context)
        {
            Focusable = true;
        }

        public EditText(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Focusable = true;
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Focusable = true;
        }

        protected EditText(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        public void SetSelection(int index)
        {
            SetSelection(index, index);
        }

        /// <summary>
        /// A reversed range, with start greater than stop, throws in this stub, while Android's
        /// Selection accepts it. Every failed check gives the same past-the-end message.
        /// </summary>
        public void SetSelection(int start, int stop)
        {
            if (start < 0 || stop > Text.Length || start > stop)
            {
                throw new Java.Lang.IndexOutOfBoundsException($"setSpan ({start} ... {stop}) ends beyond length {Text.Length}");
            }
            SelectionStart = start;
            SelectionEnd = stop;
            OnSelectionChanged(start, stop);
        }

        protected virtual void OnSelectionChanged(int selStart, int selEnd)
        {
        }
    }

    [Register("android/widget/Button", DoNotGenerateAcw = true)]
    public class Button : TextView
    {
        public Button(Context context)
            : base(context)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Clickable = true;
        }

        protected Button(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    [Register("android/widget/CompoundButton", DoNotGenerateAcw = true)]
    public abstract class CompoundButton : Button
    {
        bool _checked;

        protected CompoundButton(Context context)
            : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value)
                {
                    return;
                }
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public virtual void Toggle()
        {
            Checked = !Checked;
        }

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    [Register("android/widget/CheckBox", DoNotGenerateAcw = true)]
    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context)
            : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    [Register("android/widget/ImageView", DoNotGenerateAcw = true)]
    public partial class ImageView : View
    {
        public ImageView(Context context)
            : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Drawable Drawable { get; private set; }

        int _imageResource;
        ScaleType _scaleType = ScaleType.FitCenter;

        public virtual void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
            _imageResource = 0;
        }

        /// <summary>
        /// The drawable is cleared rather than loaded, so Drawable is null after this call, unlike
        /// Android, which resolves the resource into a Drawable.
        /// </summary>
        public virtual void SetImageResource(int resId)
        {
            _imageResource = resId;
            Drawable = null;
        }

        public void SetScaleType(ScaleType scaleType)
        {
            // A null scale type throws ArgumentNullException in this stub, where Android throws
            // NullPointerException.
            _scaleType = scaleType ?? throw new ArgumentNullException(nameof(scaleType));
        }

        [Register("android/widget/ImageView$ScaleType", DoNotGenerateAcw = true)]
        public sealed class ScaleType : Java.Lang.Object
        {
            ScaleType(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static ScaleType Matrix { get; } = new ScaleType("MATRIX");
            public static ScaleType FitXy { get; } = new ScaleType("FIT_XY");
            public static ScaleType FitStart { get; } = new ScaleType("FIT_START");
            public static ScaleType FitCenter { get; } = new ScaleType("FIT_CENTER");
            public static ScaleType FitEnd { get; } = new ScaleType("FIT_END");
            public static ScaleType Center { get; } = new ScaleType("CENTER");
            public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");
            public static ScaleType CenterInside { get; } = new ScaleType("CENTER_INSIDE");
        }
    }
}

namespace Android.Widget
{
    [Register("android/widget/ImageButton", DoNotGenerateAcw = true)]
    public class ImageButton : ImageView
    {
        public ImageButton(Context context)
            : base(context)
        {
            Clickable = true;
            Focusable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Clickable = true;
            Focusable = true;
        }

        protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    [Register("android/widget/ProgressBar", DoNotGenerateAcw = true)]
    public partial class ProgressBar : View
    {
        int _progress;

        public ProgressBar(Context context)
            : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual int Min { get; set; }

        /// <summary>
        /// Lowering Max leaves a larger current progress unchanged in this stub, unlike Android's
        /// setMax, which pulls the progress down to the new maximum.
        /// </summary>
        public virtual int Max { get; set; } = 100;

        public virtual int Progress
        {
            get { return _progress; }
            set { SetProgress(value, false); }
        }

        internal virtual void SetProgress(int value, bool fromUser)
        {
            _progress = Math.Max(Min, Math.Min(Max, value));
        }
    }

    // A seek bar keeps its progress in [Min, Max] and tells its listener and handlers when it changes.
    [Register("android/widget/SeekBar", DoNotGenerateAcw = true)]
    public partial class SeekBar : ProgressBar
    {
        IOnSeekBarChangeListener _listener;

        public SeekBar(Context context)
            : base(context)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected SeekBar(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// In this stub, StartTrackingTouch and StopTrackingTouch are never raised, and the
        /// listener's start and stop tracking methods are never called. Android does both when a
        /// touch drag starts and ends.
        /// </summary>
        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;

        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l)
        {
            _listener = l;
        }

        internal override void SetProgress(int value, bool fromUser)
        {
            int before = Progress;
            base.SetProgress(value, fromUser);
            if (Progress != before)
            {
                _listener?.OnProgressChanged(this, Progress, fromUser);
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));
            }
        }

        [Register("android/widget/SeekBar$OnSeekBarChangeListener", "", "Android.Widget.SeekBar/IOnSeekBarChangeListenerInvoker")]
        public interface IOnSeekBarChangeListener : IJavaObject
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);

            void OnStartTrackingTouch(SeekBar seekBar);

            void OnStopTrackingTouch(SeekBar seekBar);
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }

            public int Progress { get; }

            public bool FromUser { get; }
        }

        public class StartTrackingTouchEventArgs : EventArgs
        {
            public StartTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; }
        }

        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; }
        }
    }
}
