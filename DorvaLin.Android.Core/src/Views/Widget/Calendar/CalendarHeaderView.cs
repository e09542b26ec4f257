/*
 * Canvas for the header strip of a calendar page, drawn by a header renderer, that resizes itself
 * to the renderer's current height whenever it is invalidated.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Drawing.Calendar;
using DorvaLin.Core.Drawing.Interface;

namespace DorvaLin.Android.Core.Views.Widget.Calendar
{
    public class CalendarHeaderView : CalendarCanvas
    {
        public CalendarHeaderView(Context context) : base(context)
        {
        }

        public CalendarHeaderView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CalendarHeaderView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected override ICalendarContentRenderer CreateRenderer()
        {
            var deviceInfoProvider = IOC.Resolve<IDeviceInfoProvider>();
            return new CalendarHeaderRenderer(DeviceDependentSizeCalculator, deviceInfoProvider.FormatCulture.ToCultureInfo());
        }

        /// <summary>
        /// Because the DrawableRecords setter calls Invalidate, each new set of records also
        /// replaces the layout parameters with full width and the renderer's height truncated to
        /// whole pixels.
        /// </summary>
        public override void Invalidate()
        {
            var height = ((CalendarHeaderRenderer)Renderer).Height;
            LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)height);
            base.Invalidate();
        }
    }
}
