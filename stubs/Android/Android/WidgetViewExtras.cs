// Stand-in for the Android host API: members the widget views of 010 call: GridView column and spacing setup
// (kept on the grid, the host lays out no cells), TextView.SetMinWidth, View text alignment and the framework
// attribute ids android:textAlignment / android:paddingBottom.
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
    public enum StretchMode
    {
        NoStretch = 0,
        StretchSpacing = 1,
        StretchColumnWidth = 2,
        StretchSpacingUniform = 3,
    }

    public partial class GridView
    {
        public virtual StretchMode StretchMode { get; set; } = StretchMode.StretchColumnWidth;

        public int VerticalSpacing { get; private set; }

        public int HorizontalSpacing { get; private set; }

        public int ColumnWidth { get; private set; }

        public virtual void SetVerticalSpacing(int verticalSpacing)
        {
            VerticalSpacing = verticalSpacing;
            RequestLayout();
        }

        public virtual void SetHorizontalSpacing(int horizontalSpacing)
        {
            HorizontalSpacing = horizontalSpacing;
            RequestLayout();
        }

        public virtual void SetNumColumns(int numColumns)
        {
            NumColumns = numColumns;
            RequestLayout();
        }

        public virtual void SetColumnWidth(int columnWidth)
        {
            ColumnWidth = columnWidth;
            RequestLayout();
        }
    }

    public partial class TextView
    {
        // The text view's own minimum width in pixels; the host's measuring reads the view's minimum width.
        public virtual void SetMinWidth(int minPixels) => SetMinimumWidth(minPixels);
    }
}

namespace Android.Views
{
    // android.view.View's TEXT_ALIGNMENT_* values.
    public enum TextAlignment
    {
        Inherit = 0,
        Gravity = 1,
        TextStart = 2,
        TextEnd = 3,
        Center = 4,
        ViewStart = 5,
        ViewEnd = 6,
    }
}

namespace Android
{
    public static partial class Resource
    {
        // android.R.attr: framework attribute ids (the host's resource table holds only the app's own names, so
        // ObtainStyledAttributes gives these their defaults).
        public static class Attribute
        {
            public const int PaddingBottom = 16842969;
            public const int TextAlignment = 16843697;
        }
    }
}

namespace Java.Lang
{
    public static partial class Math
    {
        public static int Max(int a, int b) => System.Math.Max(a, b);
    }
}

namespace Android.Widget
{
    public partial class RelativeLayout
    {
        // How the children are placed within the layout (kept; the host's layout places them at the start).
        public GravityFlags Gravity { get; private set; } = GravityFlags.Start | GravityFlags.Top;

        public void SetGravity(GravityFlags gravity)
        {
            Gravity = gravity;
            RequestLayout();
        }
    }

    public partial class EditText
    {
        public void SelectAll() => SetSelection(0, Text.Length);
    }
}

namespace Android.Views
{
    public partial class ViewConfiguration
    {
        static readonly ViewConfiguration _configuration = new ViewConfiguration();

        public static ViewConfiguration Get(Android.Content.Context context) => _configuration;

        // Distance in pixels a touch may move before it counts as a drag (the gesture detector's tap limit).
        public int ScaledTouchSlop => 8;
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        // The host has no scrolling screen (every item is shown), so the list is always at rest.
        public int ScrollState => ScrollStateIdle;
    }
}
