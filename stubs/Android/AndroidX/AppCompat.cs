// Stand-in for the Android host API: androidx.appcompat, androidx.fragment, androidx.constraintlayout and androidx.core.widget containers and widgets.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    [Register("androidx/appcompat/app/AppCompatActivity", DoNotGenerateAcw = true)]
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatActivity()
        {
        }

        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    [Register("androidx/constraintlayout/widget/ConstraintLayout", DoNotGenerateAcw = true)]
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context)
            : base(context)
        {
        }

        public ConstraintLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected ConstraintLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Every child goes to the top-left padding corner at its measured size; the stub reads
            // no constraints, unlike ConstraintLayout, which places each child by the constraints
            // in its layout params.
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                child.Layout(PaddingLeft, PaddingTop, PaddingLeft + child.MeasuredWidth, PaddingTop + child.MeasuredHeight);
            }
        }
    }
}

namespace AndroidX.Fragment.App
{
    [Register("androidx/fragment/app/FragmentActivity", DoNotGenerateAcw = true)]
    public partial class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity()
        {
        }

        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    [Register("androidx/appcompat/widget/SwitchCompat", DoNotGenerateAcw = true)]
    public class SwitchCompat : Android.Widget.CompoundButton
    {
        public SwitchCompat(Context context)
            : base(context)
        {
        }

        public SwitchCompat(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    [Register("androidx/appcompat/widget/AppCompatTextView", DoNotGenerateAcw = true)]
    public class AppCompatTextView : Android.Widget.TextView
    {
        public AppCompatTextView(Context context)
            : base(context)
        {
        }

        public AppCompatTextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected AppCompatTextView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    [Register("androidx/appcompat/widget/Toolbar", DoNotGenerateAcw = true)]
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context)
            : base(context)
        {
        }

        public Toolbar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected Toolbar(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Children go left to right in order, each at the top padding edge; their layout
            // params' gravity and margins are ignored, which Toolbar's own layout honours.
            int x = PaddingLeft;
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                child.Layout(x, PaddingTop, x + child.MeasuredWidth, PaddingTop + child.MeasuredHeight);
                x += child.MeasuredWidth;
            }
        }
    }
}

namespace AndroidX.Core.Widget
{
    [Register("androidx/core/widget/NestedScrollView", DoNotGenerateAcw = true)]
    public partial class NestedScrollView : Android.Widget.FrameLayout
    {
        public NestedScrollView(Context context)
            : base(context)
        {
        }

        public NestedScrollView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected NestedScrollView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}
