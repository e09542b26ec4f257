/*
 * Table widget view, inflated from its layout, which wires a header, a row list, a search box, a
 * message view and a horizontal scroll bar to a table view model. SetBindings must run after
 * inflation. It looks up the children, connects the list's table renderer to the header and to the
 * invalidation callbacks, and applies the bindings. It also subscribes to column changes.
 * Horizontal scrolling is done by hand: touches on the list are inspected, and once a drag is
 * judged horizontal, later events move the renderer's render offset. The scroll bar's Position
 * mirrors that offset, while column and size changes recompute whether the bar shows and how far
 * it may go.
 */
using System;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Rendering.View.List;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.List;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget;
using DorvaLin.Core.DSL.ViewModel.Widget.Table;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using IMvxLayoutInflater = Cirrious.MvvmCross.Binding.Droid.Views.IMvxLayoutInflater;

namespace DorvaLin.Android.Core.Views.Widget.Table
{
    [WidgetViewFor(typeof(TableViewModel)), InflateWidgetView]
    [Register("dorvaLin.android.core.views.widget.table.TableView")]
    public sealed class TableView : BindingOwnerLinearLayout, IBindingOwnerWidgetView, IScrollableWidgetView, IFillerView
    {
        /// <summary>
        /// Read by the widget view factory through reflection, because the InflateWidgetView
        /// attribute makes it inflate this layout instead of calling the constructor.
        /// </summary>
        public static readonly int LayoutId = Resource.Layout.Widget_Table;
        
        private SearchEditText _searchBoxView;
        private ListMessageView _messageView;
        private RenderableTableListView _listView;
        private RenderableTableHeaderView _headerView;
        private RenderableTableHorizontalScrollBarView _horizontalScrollBarView;
        
        private bool _searchFieldFocused;
        
        /// <summary>
        /// Start point, direction and starting render offset of the current touch gesture on the
        /// list, reset on each down event.
        /// </summary>
        private float _downX;
        private float _downY;
        private bool _verticalScroll;
        private int _initialRenderOffset;
        
        public TableView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // The children come from the inflated layout. The list, search box and message view
            // are used without null checks below, so the layout must contain them.
            _listView = FindViewById<RenderableTableListView>(Resource.Id.tableList);
            _headerView = FindViewById<RenderableTableHeaderView>(Resource.Id.tableHeader);
            // The renderer calls these when drawing or sizes go stale, and each call refreshes
            // both the header and the list items.
            _listView?.TableRenderer?.SetInvalidateActions(InvalidateDrawing, InvalidateSize);
            if (_listView != null)
            {
                _listView.ItemTouchIntercepted += OnListTouchIntercepted;
            }
            if (_headerView != null)
            {
                // The header draws with the header renderer owned by the list's table renderer, so
                // header and rows come from one table renderer.
                _headerView.Renderer = _listView?.TableRenderer?.HeaderRenderer;
            }

            _searchBoxView = FindViewById<SearchEditText>(Resource.Id.tableSearchBox);
            
            _messageView = FindViewById<ListMessageView>(Resource.Id.tableMessage);

            _horizontalScrollBarView = FindViewById<RenderableTableHorizontalScrollBarView>(Resource.Id.tableHorizontalScrollBar);

            BindingContext = new MvxAndroidBindingContext(Context, (IMvxLayoutInflater)this, viewModel);

            _listView.RendererDataContext = viewModel;
            
            var bindingSet = this.CreateBindingSet<TableView, TableViewModel>();

            bindingSet.Bind(_listView).For("RecyclerViewScrollHandler").To(vm => vm.ScrollHandler).OneWay();

            bindingSet.Bind(_listView.Adapter).For(view => view.ItemsSource).To(vm => vm.Items).OneWay();
            bindingSet.Bind(_listView).For("RenderableListWithRadialMenuInteraction").To(vm => vm.InteractionCommands).OneWay();

            bindingSet.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            
            // Two way, so text typed in the box flows back into the search term.
            bindingSet.Bind(_searchBoxView.EditText).For(t => t.Text).To(vm => vm.SearchField.SearchTerm).TwoWay();
            bindingSet.Bind(_searchBoxView.EditText).For(t => t.Hint).To(vm => vm.SearchField.Placeholder).OneWay();
            
            bindingSet.Bind(_searchBoxView).For("Search").To(vm => vm.SearchField.ExecuteSearchCommand);
            bindingSet.Bind(_searchBoxView.ClearSearchButton).For(nameof(View.Click)).To(vm => vm.SearchField.ClearSearchCommand);

            bindingSet.Bind(_searchBoxView).For(view => view.Visibility).To(vm => vm.SearchFieldVisible).WithConversion("Visibility").OneWay();

            bindingSet.Bind(_messageView).For(view => view.Message).To(vm => vm.Message).OneWay();

            bindingSet.Bind(this).For(view => view.SearchFieldFocused).To(vm => vm.SearchFieldFocused).OneWay();
            
            bindingSet.Apply();
            
            // Runs after the bindings so that later column changes update the scroll bar.
            SetupHorizontalScrollBar();
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            // A new width can change column sizes and whether horizontal scrolling is needed, so
            // sizes and the scroll bar are both refreshed.
            InvalidateSize();
            
			UpdateHorizontalScrollBar();
        }

        private void InvalidateDrawing()
        {
            _headerView?.InvalidateDrawing();
            _listView?.InvalidateItemDrawing();
        }
        
        private void InvalidateSize()
        {
            _headerView?.InvalidateSize();
            _listView?.InvalidateItemSizes();
        }
        
        public bool SearchFieldFocused {
            get => _searchFieldFocused;
            
            set
            {
                // Repeated values are ignored. Only a change to true acts: setting false does not
                // clear focus.
                if (_searchFieldFocused == value)
                {
                    return;
                }

                _searchFieldFocused = value;

                if (_searchFieldFocused)
                {
                    FocusSearchField();
                }
            }
        }

        private void FocusSearchField()
        {
            // Focus is requested only while the search box is visible, for example not when bound
            // to Gone.
            if (_searchBoxView.Visibility == ViewStates.Visible)
            {
                _searchBoxView.RequestFocus();
            }
        }

        private void SetupHorizontalScrollBar()
        {
            if (_listView.TableRenderer != null)
            {
                _listView.TableRenderer.ColumnsChanged += OnColumnsChanged;
            }
        }

        private void OnColumnsChanged(object sender, EventArgs eventArgs)
        {
            UpdateHorizontalScrollBar();
        }

        /// <summary>
        /// Decides the direction of a drag on the list. A down event records the start and clears
        /// the vertical flag. Nothing is decided while the list is already scrolling or once the
        /// drag is vertical. On a move, vertical travel beyond the touch slop is checked first, so
        /// a drag past the slop on both axes counts as vertical. Otherwise horizontal travel beyond
        /// the slop routes later events to OnListTouchEvent. For example, with a slop of 24, dx 30
        /// and dy 10 makes the drag horizontal.
        /// </summary>
        private void OnListTouchIntercepted(object sender, MotionEventArgs eventArgs)
        {
            MotionEvent motionEvent = eventArgs.MotionEvent;
            
            if (motionEvent.ActionMasked == MotionEventActions.Down)
            {
                _downX = motionEvent.GetX();
                _downY = motionEvent.GetY();
                _verticalScroll = false;
            }

            if (_listView.ScrollState != RecyclerView.ScrollStateIdle || _verticalScroll)
            {
                return;
            }

            if (motionEvent.ActionMasked == MotionEventActions.Move)
            {
                // Without a view configuration the slop becomes int.MaxValue, so no direction is
                // ever chosen.
                int scaledTouchSlop = ViewConfiguration.Get(Context)?.ScaledTouchSlop ?? int.MaxValue;
                float distanceX = Math.Abs(motionEvent.GetX() - _downX);
                float distanceY = Math.Abs(motionEvent.GetY() - _downY);
                
                if (distanceY > scaledTouchSlop)
                {
                    _verticalScroll = true;
                }
                else if (distanceX > scaledTouchSlop)
                {
                    eventArgs.Handler = OnListTouchEvent;
                    // The offset is captured when the drag is judged horizontal, but distances are
                    // still measured from the down point.
                    _initialRenderOffset = _listView?.TableRenderer?.RenderOffset ?? 0;
                }
            }
        }
        
        private void OnListTouchEvent(MotionEvent motionEvent)
        {
            if (_horizontalScrollBarView == null)
            {
                return;
            }
            
            // Moving the finger left gives a positive distance and a larger offset. The result is
            // clamped to between 0 and MaxPosition. For example, start offset 40, MaxPosition 100
            // and a 200 pixel move (100 points at two pixels per point) gives 140, clamped to 100.
            float distance = _downX - motionEvent.GetX();
            int newRenderOffset = (int)Math.Max(
                0, Math.Min(_horizontalScrollBarView.MaxPosition, _initialRenderOffset + Context.ConvertPixelsToPoints((int)distance)));
            
            SetRenderOffset(newRenderOffset);
        }

        private void UpdateHorizontalScrollBar()
        {
            // Before the first layout Width is 0, and the renderer cannot measure against it.
            if (_horizontalScrollBarView == null || _listView?.TableRenderer == null || Width == 0)
            {
                return;
            }

            // Available width in points is the view width less the form margin on each side; the
            // renderer compares it with the column widths.
            double listWidth = Context.ConvertPixelsToPoints(Width) - 2 * Dimensions.FormMargin;
            (bool showScrollBar, double maxPosition ) = _listView.TableRenderer.CalculateHorizontalScrollbar((CrossDimension) listWidth);
            
            if (showScrollBar)
            {
                // Position is not clamped against the new maximum here.
                _horizontalScrollBarView.MaxPosition = (int) maxPosition;
            }
            else
            {
                // When the scroll bar is hidden, Position and the render offset are reset.
                // MaxPosition keeps its last value.
                SetRenderOffset(0);
            }
            
            _horizontalScrollBarView.Visibility = showScrollBar ? ViewStates.Visible : ViewStates.Gone;
        }

        private void SetRenderOffset(int newRenderOffset)
        {
            // The scroll bar's Position and the renderer's offset always receive the same value.
            if (_horizontalScrollBarView != null)
            {
                _horizontalScrollBarView.Position = newRenderOffset;
            }
            
            if (_listView?.TableRenderer != null)
            {
                _listView.TableRenderer.RenderOffset = newRenderOffset;
            }
        }

        protected override void OnDetachedFromWindow()
        {
            if (_listView?.TableRenderer != null)
            {
                // Both handlers are attached only in SetBindings, and both are removed here.
                _listView.TableRenderer.ColumnsChanged -= OnColumnsChanged;
            }
            if (_listView != null)
            {
                _listView.ItemTouchIntercepted -= OnListTouchIntercepted;
            }
            
            base.OnDetachedFromWindow();
        }
    }
}
