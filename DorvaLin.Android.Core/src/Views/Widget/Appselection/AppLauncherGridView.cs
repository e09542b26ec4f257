/*
 * Shows a grid that stays invisible until its column layout has been worked out from its own
 * measured width. Both constructors hide the grid and post Init, and each layout pass that reports
 * a change posts Init again. Init applies the size provider's padding, spacing, column count and
 * column width, then shows the grid.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Appselection;
using Android.Runtime;

namespace DorvaLin.Android.Core.Views.Widget.Appselection
{
    [Register("dorvaLin.android.core.views.widget.appselection.AppLauncherGridView")]
    public class AppLauncherGridView : BindableGridView
    {
        /// <summary>
        /// Must be set before the first posted Init runs, since Init reads it without a check.
        /// </summary>
        public IAppSelectorSizeProvider AppSelectorSizeProvider { get; set; }

        public AppLauncherGridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Setup();
        }

        public AppLauncherGridView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Setup();
        }

        private void Setup()
        {
            Visibility = ViewStates.Invisible;

            StretchMode = StretchMode.StretchColumnWidth;

            Post(Init);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The size is shifted right by two because a measure spec keeps its mode in the top
            // two bits. An AT_MOST height this large lets the grid measure every row instead of a
            // bounded viewport.
            var fixedHeightMeasureSpec = MeasureSpec.MakeMeasureSpec(int.MaxValue >> 2, MeasureSpecMode.AtMost);

            base.OnMeasure(widthMeasureSpec, fixedHeightMeasureSpec);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);

            if (changed)
            {
                Post(Init);
            }
        }

        private void Init()
        {
            // Init runs through Post, so MeasuredWidth is already known here. The width goes to
            // the provider in points, and the sizes it returns are converted back to pixels below.
            AppSelectorSizeProvider.CalculateSizes(Context.ConvertPixelsToPoints(MeasuredWidth));

            var numColumns = AppSelectorSizeProvider.NumberOfColumns;
            var desiredInAppSize = Context.ConvertPointsToPixels(AppSelectorSizeProvider.DesiredInAppSize);
            var spacing = Context.ConvertPointsToPixels(AppSelectorSizeProvider.DesiredSpacing);

            SetPadding(spacing, spacing, spacing, spacing);
            SetVerticalSpacing(spacing);
            SetHorizontalSpacing(spacing);
            SetNumColumns(numColumns);
            SetColumnWidth(desiredInAppSize);
            Visibility = ViewStates.Visible;
        }
    }
}
