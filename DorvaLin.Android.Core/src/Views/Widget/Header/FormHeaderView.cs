/*
 * Header row built on a RelativeLayout, where children are positioned with layout rules according
 * to the Alignment of their view models rather than by custom measuring. SetChildren adds the left
 * and right items pinned to the parent edges. It then adds the center item constrained between
 * them, falling back to the form margin on any side that is empty. SetBindings binds only
 * BottomBorderVisible, and OnDraw draws the border through the shared extension in
 * HeaderExtensions.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Widget.Header;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.DSL.Model.Form;

namespace DorvaLin.Android.Core.Views.Widget.Header
{
    [
        WidgetViewFor( typeof( FormHeaderViewModel ), FormState.Read, DorvaLin.Core.Framework.Form.FormStyle.Default ),
        Register( "dorvaLin.android.core.views.widget.header.FormHeaderView" ),
        InflateWidgetView
    ]
    public class FormHeaderView
        : BindingOwnerRelativeLayout
        , IBindingOwnerWidgetView
        , IChildOwnerWidgetView
    {
        /// <summary>
        /// Ids given to the side items so the center item's RightOf and LeftOf rules can point at
        /// them.
        /// </summary>
        private const int LEFT_ITEM_ID = 1000;
        private const int RIGHT_ITEM_ID = 1001;

        public static readonly int LayoutId = Resource.Layout.Widget_Header_FormHeader;

        private readonly int _headerHeight;
        private readonly int _toolbarInnerMargin;
        private readonly int _toolbarOuterMargin;
        private readonly int _formMargin;

        private Paint _bottomBorderPaint;

        private bool _bottomBorderVisible;
        public bool BottomBorderVisible
        {
            get => _bottomBorderVisible;
            set
            {
                _bottomBorderVisible = value;
                Invalidate();
            }
        }

        public FormHeaderView( Context context, IAttributeSet attrs ) : base( context, attrs )
        {
            // Needed for OnDraw to run on this layout, which is a ViewGroup.
            SetWillNotDraw( false );

            _headerHeight = Resources.GetDimensionPixelSize( Resource.Dimension.FormHeaderHeight );
            _toolbarInnerMargin = Resources.GetDimensionPixelSize( Resource.Dimension.FormHeaderToolbarHorizontalInnerMargin );
            _toolbarOuterMargin = Resources.GetDimensionPixelSize( Resource.Dimension.FormHeaderToolbarHorizontalOuterMargin );
            _formMargin = Resources.GetDimensionPixelSize( Resource.Dimension.FormMargin );
        }

        protected override void OnDraw( Canvas canvas )
        {
            if ( BottomBorderVisible )
            {
                this.DrawBottomBorder( canvas, _formMargin );
            }
        }

        public void SetBindings( DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel )
        {
            BindingContext = new MvxBindingContext( viewModel );

            // Only the border flag is bound; this view has no Content property to bind.
            var bindingSet = this.CreateBindingSet<FormHeaderView, HeaderViewModel>();
            bindingSet.Bind( this ).For( view => view.BottomBorderVisible ).To( vm => vm.BottomBorderVisible ).OneWay();

            bindingSet.Apply();
        }

        /// <summary>
        /// Children whose view model is not a header item are never added. If two children share an
        /// alignment, both side views are added but only the later one is used by the center rules,
        /// and only the last center item is kept.
        /// </summary>
        public void SetChildren( IEnumerable<ICrossWidgetView<View>> children )
        {
            View leftItemView = null;
            View middleItemView = null;
            View rightItemView = null;
            foreach ( var child in children )
            {
                var childPlatformView = child.PlatformView;
                if ( child.ViewModel is IFormHeaderItem formHeaderItemViewModel )
                {
                    switch ( formHeaderItemViewModel.Alignment )
                    {
                        case DorvaLin.Core.DSL.Model.Widget.Definition.Abstract.Alignment.LEFT:
                            leftItemView = childPlatformView;
                            // Wrap-content width at the fixed header height, pinned to the left
                            // edge behind the outer margin.
                            var leftLayoutParams = new RelativeLayout.LayoutParams( LayoutParams.WrapContent, _headerHeight );
                            leftLayoutParams.AddRule( LayoutRules.AlignParentLeft );
                            leftLayoutParams.LeftMargin = _toolbarOuterMargin;

                            childPlatformView.LayoutParameters = leftLayoutParams;
                            AddView( childPlatformView );
                            break;
                        case DorvaLin.Core.DSL.Model.Widget.Definition.Abstract.Alignment.CENTER:
                            middleItemView = childPlatformView;
                            break;
                        case DorvaLin.Core.DSL.Model.Widget.Definition.Abstract.Alignment.RIGHT:
                            rightItemView = childPlatformView;
                            var rightLayoutParams = new RelativeLayout.LayoutParams( LayoutParams.WrapContent, _headerHeight );
                            rightLayoutParams.AddRule( LayoutRules.AlignParentRight );
                            rightLayoutParams.RightMargin = _toolbarOuterMargin;

                            childPlatformView.LayoutParameters = rightLayoutParams;
                            AddView( childPlatformView );
                            break;
                    }
                }
            }

            // The center item is added after the loop because its rules depend on which side items
            // exist. Without a center item there is nothing more to place.
            if ( middleItemView == null )
            {
                return;
            }

            // The side rules narrow the MatchParent width, so the center fills the space between
            // the side items or between the form margins.
            var centerLayoutParams = new RelativeLayout.LayoutParams( LayoutParams.MatchParent, _headerHeight );

            if ( ViewIsEmpty( leftItemView ) )
            {
                centerLayoutParams.AddRule( LayoutRules.AlignParentLeft );
                centerLayoutParams.LeftMargin = _formMargin;
            }
            else
            {
                // The id is assigned only here, when the left item is actually used as an anchor.
                leftItemView.Id = LEFT_ITEM_ID;
                centerLayoutParams.AddRule( LayoutRules.RightOf, LEFT_ITEM_ID );
                centerLayoutParams.LeftMargin = _toolbarInnerMargin;
            }

            // A right item that exists but is empty stays in the layout, but the center ignores it
            // and extends to the form margin.
            if ( ViewIsEmpty( rightItemView ) )
            {
                centerLayoutParams.AddRule( LayoutRules.AlignParentRight );
                centerLayoutParams.RightMargin = _formMargin;
            }
            else
            {
                rightItemView.Id = RIGHT_ITEM_ID;
                centerLayoutParams.AddRule( LayoutRules.LeftOf, RIGHT_ITEM_ID );
                centerLayoutParams.RightMargin = _toolbarInnerMargin;
            }

            middleItemView.LayoutParameters = centerLayoutParams;
            AddView( middleItemView );
        }

        /// <summary>
        /// Null counts as empty and a plain view that is not a group never does. A group is empty
        /// when it has no children or all of them are Gone, so invisible children still count as
        /// content.
        /// </summary>
        private bool ViewIsEmpty( View view )
        {
            if ( view == null )
            {
                return true;
            }

            if ( !( view is ViewGroup viewGroup ) )
            {
                return false;
            }

            for ( int i = 0; i < viewGroup.ChildCount; i++ )
            {
                if ( viewGroup.GetChildAt( i ).Visibility != ViewStates.Gone )
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Shared border drawing for the header views. The paint is created on the first draw and then
    /// reused by every caller.
    /// </summary>
    public static class HeaderExtensions
    {
        private static Paint _bottomBorderPaint;

        public static void DrawBottomBorder( this View headerView, Canvas canvas, int horizontalMargin )
        {
            if ( _bottomBorderPaint == null )
            {
                _bottomBorderPaint = new Paint()
                {
                    Color = DorvaLin.Core.Base.Resource.Colors.FormHeaderBottomBorder.ToAndroidColor(),
                    StrokeWidth = 1
                };
            }

            // Draws a one-pixel line on the last row inside the canvas, inset by the given margin
            // at both ends. For a 1080-wide canvas and a margin of 24, it runs from x 24 to 1056.
            var y = canvas.Height - 1;
            canvas.DrawLine(horizontalMargin, y, canvas.Width - horizontalMargin, y, _bottomBorderPaint);
        }
    }
}
