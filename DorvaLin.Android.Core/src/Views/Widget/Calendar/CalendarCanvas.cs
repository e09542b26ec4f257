/*
 * Base Android view for a calendar surface that hands drawing and hit-testing to a renderer
 * supplied by each subclass. Construction resolves the size and row-height services, builds the
 * renderer and sets the background. Assigning DrawableRecords gives the renderer a list and
 * redraws. Touches go through a GestureDetector created on attach, whose listener sends taps to
 * record commands or to a time-slot double-tap command, and long presses to a radial-menu command.
 * Each draw pushes the current width, first date and day count from ViewModel into the renderer
 * before rendering.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using DorvaLin.Android.Core.Platform;
using DorvaLin.Android.Core.RadialMenu.Parameter;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Service.RowHeight.Interface;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container;
using DorvaLin.Core.Drawing.Calendar;
using DorvaLin.Core.Drawing.Interface;

namespace DorvaLin.Android.Core.Views.Widget.Calendar
{
    public abstract class CalendarCanvas : View
    {
        protected IDeviceDependentSizeCalculator DeviceDependentSizeCalculator;

        protected IRowHeightProvider RowHeightProvider;

        private IEnumerable<DrawableRecordBase> _drawableRecords;

        private GestureDetector _gestureDetector;

        /// <summary>
        /// Called once from Init while the base constructor runs, so an override executes before
        /// the subclass constructor body.
        /// </summary>
        protected abstract ICalendarContentRenderer CreateRenderer();

        protected ICalendarContentRenderer Renderer { get; private set; }

        public CalendarPageViewModel ViewModel { get; set; }
        public ICommand DoubleTappedCommand { get; set; }

        public ICommand OpenRadialMenuCommand { get; set; }

        /// <summary>
        /// Setting the records copies the sequence into a new list for the renderer and requests a
        /// redraw; the value must not be null because ToList is called on it.
        /// </summary>
        public IEnumerable<DrawableRecordBase> DrawableRecords
        {
            get { return _drawableRecords; }
            set
            {
                _drawableRecords = value;
                Renderer.ItemsSource = _drawableRecords.ToList();
                Invalidate();
            }
        }

        protected CalendarCanvas(Context context) : base(context) =>
            Init();

        protected CalendarCanvas(Context context, IAttributeSet attrs) : base(context, attrs) => 
            Init();

        protected CalendarCanvas(Context context, IAttributeSet attrs, int defStyleAttr) : base(context,
            attrs, defStyleAttr) => Init();

        protected void Init()
        {
            NGraphics.NGraphicsPlatform.Initialize();
            DeviceDependentSizeCalculator = DorvaLin.Core.Base.IOC.Construct<IDeviceDependentSizeCalculator>();
            RowHeightProvider = DorvaLin.Core.Base.IOC.Construct<IRowHeightProvider>();
            // Must follow the two service lookups above, since subclass renderers are built from
            // DeviceDependentSizeCalculator and RowHeightProvider.
            Renderer = CreateRenderer();
            Background = new ColorDrawable(Colors.CalendarBackground.ToAndroidColor());
        }

        /// <summary>
        /// A double tap on a record with an executable TapCommand opens that record and stops
        /// there. Otherwise the tapped point is mapped to a time, and if a time is found and
        /// DoubleTappedCommand can execute, that time is passed as the command parameter.
        /// </summary>
        private void DoubleTapAction(MotionEvent motionEvent)
        {
            if(TryToNavigateToDetail(motionEvent))
                return;

            var datetime = Renderer.GetTimeFromClickedPosition(motionEvent.GetX(), motionEvent.GetY());

            if (datetime != null && DoubleTappedCommand?.CanExecute(null) == true)
            {
                DoubleTappedCommand.Execute(datetime);
            }
        }

        private void SingleTapAction(MotionEvent motionEvent) => 
            TryToNavigateToDetail(motionEvent);

        private bool TryToNavigateToDetail(MotionEvent motionEvent)
        {
            var tappedRecord = Renderer.GetRecordFromPosition(motionEvent.GetX(), motionEvent.GetY());

            if (CanNavigateToAppointmentDetail(tappedRecord))
            {
                tappedRecord.TapCommand.Execute(null);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Hit-testing uses view-local coordinates, while the menu is anchored at RawX/RawY, the
        /// screen position, converted from pixels to points.
        /// </summary>
        private void LongTapAction(MotionEvent motionEvent)
        {
            var tappedRecord = Renderer.GetRecordFromPosition(motionEvent.GetX(), motionEvent.GetY());
            if (tappedRecord == null) return;

            var parameter = new OpenRadialMenuForItemOnViewParameter(
                new DorvaLin.Core.Framework.Common.Geometry.CrossPoint(Context.ConvertPixelsToPoints((int) motionEvent.RawX),
                    Context.ConvertPixelsToPoints((int) motionEvent.RawY)), tappedRecord, false);

            OpenRadialMenuCommand?.Execute(parameter);
        }

        private bool CanNavigateToAppointmentDetail(DrawableRecordBase tappedRecord) =>
            tappedRecord != null && tappedRecord.TapCommand != null && tappedRecord.TapCommand.CanExecute(null);

        /// <summary>
        /// ViewModel must be set before the first draw, since its FirstDate and
        /// NumberOfDisplayedDays are copied into the renderer on every pass along with the current
        /// width.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            var currentCanvas = new NGraphicsCanvas(canvas, Context);

            NGraphics.CanvasEx.Scale(currentCanvas, 1);

            Renderer.CalendarWidth = Width;
            Renderer.SelectedDate = ViewModel.FirstDate;
            Renderer.NumberOfDisplayedDays = ViewModel.NumberOfDisplayedDays;

            Renderer.Render(currentCanvas);
        }

        /// <summary>
        /// A new detector is built on each attach and dropped on detach; OnTouchEvent forwards
        /// every touch to it and returns its result.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            var recognizer =
                new CalendarGestureRecognizer(DoubleTapAction, SingleTapAction, LongTapAction);
            _gestureDetector = new GestureDetector(Context, recognizer);
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            _gestureDetector = null;
        }

        public override bool OnTouchEvent(MotionEvent e) => _gestureDetector.OnTouchEvent(e);

        private sealed class CalendarGestureRecognizer : GestureDetector.SimpleOnGestureListener
        {
            private readonly System.Action<MotionEvent> _doubleTapAction;
            private readonly System.Action<MotionEvent> _singleTapAction;
            private readonly System.Action<MotionEvent> _longTapAction;

            public CalendarGestureRecognizer(System.Action<MotionEvent> doubleTapAction,
                System.Action<MotionEvent> singleTapAction, System.Action<MotionEvent> longTapAction)
            {
                _doubleTapAction = doubleTapAction;
                _singleTapAction = singleTapAction;
                _longTapAction = longTapAction;
            }

            /// <summary>
            /// Returning true for the down event keeps the detector receiving the rest of the
            /// gesture, so the tap, double-tap and long-press callbacks below can fire.
            /// </summary>
            public override bool OnDown(MotionEvent e) => true;

            public override bool OnDoubleTap(MotionEvent motionEvent)
            {
                // Events with a negative x or y are ignored; the same check guards the single-tap
                // and long-press handlers.
                if (motionEvent.GetX() >= 0 && motionEvent.GetY() >= 0)
                {
                    _doubleTapAction(motionEvent);
                }

                return true;
            }

            /// <summary>
            /// Fires only after the double-tap timeout passes without a second tap, so one double
            /// tap does not also trigger the single-tap action.
            /// </summary>
            public override bool OnSingleTapConfirmed(MotionEvent motionEvent)
            {
                if (motionEvent.GetX() >= 0 && motionEvent.GetY() >= 0)
                {
                    _singleTapAction(motionEvent);
                }

                return true;
            }

            public override void OnLongPress(MotionEvent motionEvent)
            {
                if (motionEvent.GetX() >= 0 && motionEvent.GetY() >= 0)
                {
                    _longTapAction(motionEvent);
                }
            }
        }
    }
}
