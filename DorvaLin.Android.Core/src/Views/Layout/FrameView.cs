/*
 * Lays out a row of FormContainerView columns with a separator view in each gap between them.
 * Bindings to the IFrame drive it: a new ColumnCount rebuilds all children, new
 * EffectiveColumnRatios request a layout, and SeparatorVisibilities is read at measure time.
 * Measuring takes the width of the visible separators off the given width, then splits the rest
 * between the columns by their ratios. Layout then places columns and separators left to right,
 * each immediately after the one before.
 */
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Widget;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Layout;
using Color = DorvaLin.Core.Base.Resource.Color;
using DorvaLin.Android.Core.Util;

namespace DorvaLin.Android.Core.Views.Layout
{
    public sealed class FrameView : ViewGroup, IBindingOwnerView
    {
        private readonly IWidgetViewFactory _widgetViewFactory;
        private readonly IFrame _frame;
        private FormContainerView[] _formContainerViews;
        private View[] _separatorViews;
        /// <summary>
        /// Separator width in pixels, read once from a dimension resource.
        /// </summary>
        private readonly float _separatorWidth;

        public IMvxBindingContext BindingContext { get; set; }

        private int _columnCount;
        public int ColumnCount
        {
            get
            {
                return _frame.ColumnCount;
            }
            set
            {
                // Rebuilds only when the count changes, so a repeated equal value keeps the
                // existing containers.
                if(_columnCount != value)
                {
                    _columnCount = value;
                    CreateFormContainerViews();
                }
            }
        }

        private float[] _effectiveColumnRatios;
        public float[] EffectiveColumnRatios
        {
            get { return _effectiveColumnRatios; }
            set
            {
                _effectiveColumnRatios = value;
                // A layout is requested only once columns exist.
                if(_columnCount > 0)
                    EffectiveColumnRatiosChanged();
            }
        }

        /// <summary>
        /// Index i controls the separator between column i and column i+1. A new value does not
        /// request a layout by itself.
        /// </summary>
        public bool[] SeparatorVisibilities { get; set; }
		
        public FrameView(Context context, IWidgetViewFactory widgetViewFactory, IFrame frame) : base(context, null, Resource.Attribute.AppFrameStyleAttribute)
        {
            _widgetViewFactory = widgetViewFactory;
            _frame = frame;
            _separatorWidth = Context.Resources.GetDimensionPixelSize(Resource.Dimension.FormSeparatorWidth);
            CreateBindings();
        }

        private void CreateBindings()
        {
            BindingContext = new MvxBindingContext(_frame);

            var bindingSet = this.CreateBindingSet<FrameView, IFrame>();

            bindingSet.Bind(this).For(t => t.SeparatorVisibilities).To(fvm => fvm.SeparatorVisibilities).OneWay();
            bindingSet.Bind(this).For(t => t.EffectiveColumnRatios).To(fvm => fvm.EffectiveColumnRatios).OneWay();
            bindingSet.Bind(this).For(t => t.ColumnCount).To(fvm => fvm.ColumnCount).OneWay();

            bindingSet.Apply();
        }

        private void CreateFormContainerViews()
        {
            _formContainerViews = new FormContainerView[_columnCount];
            // Clears every child, the old separators included, before the new ones are built.
            RemoveAllViews();
            if(_columnCount == 0)
                return;
            // n columns get n-1 separators, added in the order column, separator, column, and so
            // on.
            _separatorViews = new View[_columnCount - 1];
            for(int i = 0; i < _columnCount; i++)
            {
                var formContainerVM = _frame.GetFormContainer(i);
                // Each column's view model comes from the frame by index, with autoHeight false
                // and no popup style.
                var formContainerView = new FormContainerView(Context, _widgetViewFactory, formContainerVM, false);
                _formContainerViews[i] = formContainerView;
                AddView(formContainerView);
                if(i < _columnCount - 1)
                {
                    var separatorView = CreateSeparatorView();
                    _separatorViews[i] = separatorView;
                    AddView(separatorView);
                }
            }
        }

        private View CreateSeparatorView()
        {
            return new View(Context) { Background = new ColorDrawable(Colors.FormSeparator.ToAndroidColor()) };
        }

        private void EffectiveColumnRatiosChanged()
        {
            RequestLayout();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Takes the spec sizes whatever their mode, so the frame always fills the space it is
            // offered.
            var measureWidth = MeasureSpec.GetSize(widthMeasureSpec);
            var measureHeight = MeasureSpec.GetSize(heightMeasureSpec);

            SetMeasuredDimension(measureWidth, measureHeight);

            var availableWidth = measureWidth;

            // For example, a width of 1000, a separator width of 2 and visibilities [true, false]
            // leave 998 for the columns.
            var enabledSeparatorsCount = SeparatorVisibilities.Where(visibility => visibility).Count();
            var separatorsWidth = enabledSeparatorsCount * _separatorWidth;

            availableWidth -= (int)separatorsWidth;

            MeasureFormContainers(availableWidth, measureHeight);
            MeasureSeparators(measureHeight);
        }

        private void MeasureFormContainers(int width, int height)
        {
            for(int i = 0; i < _columnCount; i++)
            {
                if(_formContainerViews[i] != null)
                {
                    // Continuing the example, ratios [0.5, 0.25, 0.25] give 499, 249 and 249. The
                    // cast truncates, so the columns can fall a few pixels short of the available
                    // width, and the gap is left at the right edge.
                    var measureWidthForChild = (int)(width * _effectiveColumnRatios[i]);
                    _formContainerViews[i].Measure(MeasureSpec.MakeMeasureSpec(measureWidthForChild, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
                }
            }
        }

        private void MeasureSeparators(int height)
        {
            for(int i = 0; i < _columnCount - 1; i++)
            {
                if(_separatorViews[i] != null)
                {
                    if(SeparatorVisibilities[i])
                    {
                        _separatorViews[i].Measure(MeasureSpec.MakeMeasureSpec((int)_separatorWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
                    }
                    else
                    {
                        // Hidden separators are measured at 0 by 0, so layout moves on by 0 and
                        // they take no space.
                        _separatorViews[i].Measure(MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Exactly));
                    }
                }
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            // Starts at this view's own left edge, with each child placed right
            // after the previous one's measured width.
            var currentLeft = 0;
            for(int i = 0; i < _columnCount; i++)
            {
                FormContainerView formContainerView = _formContainerViews[i];
                // Every child sits at top 0 and takes its measured height.
                LayoutView(formContainerView, currentLeft, 0);
                currentLeft += formContainerView.MeasuredWidth;
                if(i < _columnCount - 1)
                {
                    var separatorView = _separatorViews[i];
                    LayoutView(separatorView, currentLeft, 0);
                    currentLeft += separatorView.MeasuredWidth;
                }
            }
        }

        private void LayoutView(View view, int left, int top)
        {
            view.Layout(left, top, left + view.MeasuredWidth, top + view.MeasuredHeight);
        }
    }
}
