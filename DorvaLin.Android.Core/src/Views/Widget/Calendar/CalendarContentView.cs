/*
 * Scrollable day-grid canvas that takes its height from the row-height provider rather than from
 * its parent, and whose renderer draws timed records. It can scroll its enclosing NestedScrollView
 * to the provider's start-of-day offset or to any given offset.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.Core.Widget;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Drawing.Calendar;
using DorvaLin.Core.Drawing.Interface;

namespace DorvaLin.Android.Core.Views.Widget.Calendar
{
    internal class CalendarContentView : CalendarCanvas
    {
        public CalendarContentView(Context context) : base(context)
        {
        }

        public CalendarContentView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CalendarContentView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
        }

        public void ScrollToInitialPosition(NestedScrollView containerView) => 
            ScrollToPosition(containerView, (int)RowHeightProvider.GetStartDayPosition());

        public void ScrollToPosition(NestedScrollView containerView, int position) => 
            containerView.ScrollTo(0, position);

        /// <summary>
        /// Width is taken from the parent's spec, but height ignores the spec: a total of 1440.6 is
        /// truncated to 1440 and one pixel is added, giving 1441.
        /// </summary>
        protected override void OnMeasure(int wms, int hms)
        {
            var width = MeasureSpec.GetSize(wms);
            var height = RowHeightProvider.GetTotalHeight();

            SetMeasuredDimension(width, (int) height + 1);
        }

        protected override ICalendarContentRenderer CreateRenderer()
        {
            // Icon images are loaded into the shared cache only when Initialized is false, so only
            // the first renderer creation loads them.
            if (!CalendarIconCache.Initialized)
                CalendarIconCache.LoadImages(IOC.Construct<ICrossImageFactory>());

            var deviceInfoProvider = IOC.Resolve<IDeviceInfoProvider>();

            var drawableRecordConverter = new CalendarRecordRenderer( DeviceDependentSizeCalculator ,deviceInfoProvider.FormatCulture.ToCultureInfo());
            return new CalendarContentRenderer(drawableRecordConverter, DeviceDependentSizeCalculator,
                RowHeightProvider);
        }
    }
}
