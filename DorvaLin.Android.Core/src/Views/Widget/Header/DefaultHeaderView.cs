/*
 * Lays out a fixed-height header row with an optional left toolbar, a title and an optional right
 * toolbar, and can draw a bottom border. SetChildren files each child platform view into a slot by
 * its view model and adds every child to the group. SetBindings binds Content and
 * BottomBorderVisible one way. On the first measure with a nonzero width, OnMeasure pushes the
 * content views into the toolbars and title and reports the width in points to Content. OnLayout
 * then places the measured views from left to right.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.DSL.Model.Form;

namespace DorvaLin.Android.Core.Views.Widget.Header
{
    [
        WidgetViewFor( typeof( DefaultHeaderViewModel ), FormState.Read, DorvaLin.Core.Framework.Form.FormStyle.Default ),
        Register( "dorvaLin.android.core.views.widget.header.DefaultHeaderView" ),
        InflateWidgetView
    ]
    public class DefaultHeaderView
        : ViewGroup
        , IBindingOwnerWidgetView
        , IChildOwnerWidgetView
    {
        /// <summary>
        /// Layout resource for this widget; the Register name lets Android layout XML refer to the
        /// class.
        /// </summary>
        public static readonly int LayoutId = Resource.Layout.Widget_Header_DefaultHeader;

        public LayoutInflater LayoutInflater => ( (Activity)Context ).LayoutInflater;

        public IMvxBindingContext BindingContext { get; set; }

        private DefaultHeaderToolbarView _leftToolbarView;
        private DefaultHeaderToolbarView _rightToolbarView;
        private TitleView _titleView;
        /// <summary>
        /// Becomes true after the first measure with a nonzero width, so SetContentViews runs only
        /// once per view instance.
        /// </summary>
        private bool _contentViewsSet;

        public IDefaultHeaderContent Content { get; set; }

        /// <summary>
        /// Pixel sizes read from dimension resources in the constructor: the header height, the gap
        /// between a toolbar and the title, the gap between a toolbar and the header edge, and the
        /// margin used on a side with no toolbar.
        /// </summary>
        private readonly int _headerHeight;
        private readonly int _toolbarInnerMargin;
        private readonly int _toolbarOuterMargin;
        private readonly int _formMargin;

        private bool _bottomBorderVisible;
        public bool BottomBorderVisible
        {
            get => _bottomBorderVisible;
            // Invalidate requests a redraw so OnDraw picks up the new border state.
            set
            {
                _bottomBorderVisible = value;
                Invalidate();
            }
        }

        public DefaultHeaderView( Context context, IAttributeSet attrs ) : base( context, attrs )
        {
            // A ViewGroup skips OnDraw by default; without this call the bottom border would never
            // be drawn.
            SetWillNotDraw( false );

            _headerHeight = Resources.GetDimensionPixelSize( Resource.Dimension.FormHeaderHeight );
            _toolbarInnerMargin = Resources.GetDimensionPixelSize( Resource.Dimension.FormHeaderToolbarHorizontalInnerMargin );
            _toolbarOuterMargin = Resources.GetDimensionPixelSize( Resource.Dimension.FormHeaderToolbarHorizontalOuterMargin );
            _formMargin = Resources.GetDimensionPixelSize( Resource.Dimension.FormMargin );
        }

        public void SetBindings( DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel )
        {
            BindingContext = new MvxBindingContext( viewModel );

            var bindingSet = this.CreateBindingSet<DefaultHeaderView, DefaultHeaderViewModel>();

            bindingSet.Bind( this ).For( view => view.Content ).To( vm => vm.Content ).OneWay();
            bindingSet.Bind( this ).For( view => view.BottomBorderVisible ).To( vm => vm.BottomBorderVisible ).OneWay();

            bindingSet.Apply();
        }

        protected override void OnDraw( Canvas canvas )
        {
            if ( BottomBorderVisible )
            {
                this.DrawBottomBorder( canvas, _formMargin );
            }
        }

        /// <summary>
        /// Toolbars are stored by Alignment and the title by view model type. A later child for the
        /// same slot replaces the earlier one, and a platform view of another class leaves the slot
        /// null. Every child, stored or not, is added to the group.
        /// </summary>
        public void SetChildren( IEnumerable<ICrossWidgetView<View>> children )
        {
            foreach ( var child in children )
            {
                if ( child.ViewModel is DefaultHeaderToolbarViewModel toolbarViewModel )
                {
                    switch ( toolbarViewModel.Alignment )
                    {
                        case DorvaLin.Core.DSL.Model.Widget.Definition.Abstract.Alignment.LEFT:
                            _leftToolbarView = child.PlatformView as DefaultHeaderToolbarView;
                            break;
                        case DorvaLin.Core.DSL.Model.Widget.Definition.Abstract.Alignment.RIGHT:
                            _rightToolbarView = child.PlatformView as DefaultHeaderToolbarView;
                            break;
                    }
                }
                else if ( child.ViewModel is TitleViewModel )
                {
                    _titleView = child.PlatformView as TitleView;
                }

                AddView( child.PlatformView );
            }
        }

        protected override void OnMeasure( int widthMeasureSpec, int heightMeasureSpec )
        {
            // A zero width, as from an unspecified measure spec, skips the one-time content
            // hand-off and the width update, but the children are still measured.
            int measuredParentWidth = MeasureSpec.GetSize( widthMeasureSpec );
            if ( measuredParentWidth > 0 )
            {
                if ( !_contentViewsSet )
                {
                    SetContentViews();
                    _contentViewsSet = true;
                }

                Content.Width = Context.ConvertPixelsToPoints( measuredParentWidth );
            }

            // Height is always forced to the header dimension. The toolbars are measured first
            // because the title gets whatever width they leave.
            int headerHeightMeasureSpec = MeasureSpec.MakeMeasureSpec( _headerHeight, MeasureSpecMode.Exactly );
            MeasureToolbar( _leftToolbarView, measuredParentWidth, headerHeightMeasureSpec );
            MeasureToolbar( _rightToolbarView, measuredParentWidth, headerHeightMeasureSpec );
            MeasureTitle( measuredParentWidth, headerHeightMeasureSpec );

            SetMeasuredDimension( measuredParentWidth, _headerHeight );
        }

        private void MeasureToolbar( View toolbarView, int parentWidth, int headerHeightMeasureSpec )
        {
            int toolbarWidthMeasureSpec = MeasureSpec.MakeMeasureSpec( parentWidth, MeasureSpecMode.AtMost );
            toolbarView?.Measure( toolbarWidthMeasureSpec, headerHeightMeasureSpec );
        }

        private void MeasureTitle( int parentWidth, int headerHeightMeasureSpec )
        {
            // Example with width 1080, inner margin 16, outer margin 8, form margin 24, a 200-wide
            // left toolbar and no right toolbar: 1080 - (16 + 200 + 8) - 24 = 832 for the title.
            int titleWidthMeasureSpec = MeasureSpec.MakeMeasureSpec( parentWidth - MeasureSpaceOccupiedByToolbar( _leftToolbarView ) - MeasureSpaceOccupiedByToolbar( _rightToolbarView ),
                                                                     MeasureSpecMode.Exactly );
            _titleView?.Measure( titleWidthMeasureSpec, headerHeightMeasureSpec );
        }

        /// <summary>
        /// A toolbar with content takes its width plus both margins; a missing or zero-width
        /// toolbar takes only the form margin.
        /// </summary>
        private int MeasureSpaceOccupiedByToolbar( View toolbarView )
        {
            if ( toolbarView != null && toolbarView.MeasuredWidth > 0 )
            {
                return _toolbarInnerMargin + toolbarView.MeasuredWidth + _toolbarOuterMargin;
            }

            return _formMargin;
        }

        protected override void OnLayout( bool changed, int l, int t, int r, int b )
        {
            // The starting offset mirrors the measurement: the outer margin before a visible left
            // toolbar, otherwise the form margin. With the numbers above, the left toolbar spans 8
            // to 208 and the title starts at 224.
            int currentLeft = _leftToolbarView != null && _leftToolbarView.MeasuredWidth > 0 ? _toolbarOuterMargin : _formMargin;
            LayoutView( _leftToolbarView, ref currentLeft );
            LayoutView( _titleView, ref currentLeft );
            LayoutView( _rightToolbarView, ref currentLeft );
        }

        /// <summary>
        /// Places the view at the running offset at its measured size with top 0, then advances
        /// past it plus the inner margin. A zero-width view is still laid out but does not move the
        /// offset, so no gap is left for it.
        /// </summary>
        private void LayoutView( View view, ref int currentLeft )
        {
            if ( view == null )
            {
                return;
            }

            view.Layout( currentLeft, 0, currentLeft + view.MeasuredWidth, view.MeasuredHeight );

            if ( view.MeasuredWidth > 0 )
            {
                currentLeft += view.MeasuredWidth + _toolbarInnerMargin;
            }
        }

        /// <summary>
        /// Same order as the layout: left toolbar, title, right toolbar. Any missing slot is
        /// skipped.
        /// </summary>
        private void SetContentViews()
        {
            _leftToolbarView?.SetContentViews();
            _titleView?.SetContentView();
            _rightToolbarView?.SetContentViews();
        }
    }
}
