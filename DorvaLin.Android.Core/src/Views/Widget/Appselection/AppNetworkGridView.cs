/*
 * Shows app tiles as a fixed-size grid inside a RecyclerView and, when the grid is scrollable,
 * places an optional search box above the first row that can be pulled into view. The outer view
 * creates its own adapter and a custom layout manager, and forwards Scrollable and SearchField to
 * both so they agree on whether adapter position 0 is the search item. Sizes come from an
 * IAppSelectorSizeProvider: OnMeasure asks it to calculate from the exact width in points, and its
 * SizesChanged event runs UpdateSizes, which passes pixel values to the layout manager. The layout
 * manager keeps a vertical pixel offset, where negative values expose the search row, and on each
 * scroll it adds or scraps only the rows entering or leaving the visible range.
 */
using Android.OS;
using Android.Runtime;
using AndroidX.RecyclerView.Widget;
using Android.Content;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Controls.Text;
using Android.Views;
using Android.Widget;
using DorvaLin.Core.DSL.ViewModel.Widget.Appselection;
using Android.Graphics;
using AndroidX.Core.Graphics;
using Android.Text;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using AndroidX.AppCompat.Widget;
using DorvaLin.Android.Core.Views.Custom;
using Android.Util;
using System;
using DorvaLin.Android.Core.Converters;
using Math = System.Math;
using Google.Android.Material.Button;
using DorvaLin.Core.DSL.ViewModel.Widget.Search;
using System.Collections.Generic;
using System.Linq;
using AndroidX.AppCompat.View;
using Google.Android.Material.Chip;

namespace DorvaLin.Android.Core.Views.Widget.Appselection
{
    /// <summary>
    /// Register gives the managed class this Java name, which is what layout inflation and the
    /// Android runtime use to create it.
    /// </summary>
    [Register("dorvaLin.android.core.views.widget.appselection.AppNetworkGridView")]
    public class AppNetworkGridView : BindableRecyclerView
    {
        /// <summary>
        /// Places tiles in equal square cells on a column grid and tracks its own scroll offset
        /// instead of relying on a stock layout manager.
        /// </summary>
        private class AppNetworkGridLayoutManager : LayoutManager
        {
            /// <summary>
            /// Pixel values supplied through SetLayout; until SetLayout runs they stay zero, and
            /// the zero column checks below then skip grid layout.
            /// </summary>
            private int _columnCount;
            private int _itemSize;
            private int _itemSpacing;
            private int _searchHeight;

            /// <summary>
            /// The visible range is -1 when nothing has been laid out yet. This makes the range
            /// comparison in Fill fail, so every visible row is placed.
            /// </summary>
            private int _rowCount;
            private int _firstVisibleRowIndex;
            private int _lastVisibleRowIndex;

            /// <summary>
            /// Scroll position in pixels measured from the top of the grid content; values down to
            /// -_searchHeight mean the search row is partly or fully shown.
            /// </summary>
            private int _offset;
            /// <summary>
            /// Total grid height from CalculatePosition(_rowCount); for example, 3 rows of 100 px
            /// with 10 px spacing give 3 * 110 + 10 = 340.
            /// </summary>
            private int _contentHeight;

            /// <summary>
            /// _touchedOnTop lets a downward drag that starts at offset 0 begin revealing the
            /// search row. _searchRevealed allows negative offsets from then on. _searchActive
            /// changes the maximum offset so that the search row counts in the scroll range. In the
            /// shown code, the last two are only ever set to true.
            /// </summary>
            private bool _touchedOnTop;
            private bool _searchRevealed;
            private bool _searchActive;

            private ISearchWidgetViewModel _searchField;

            public bool Scrollable { get; set; }

            /// <summary>
            /// Must match the adapter's SearchAvailable, because both decide whether position 0 is
            /// the search item; the outer view sets IncludeSearchField and Scrollable together.
            /// </summary>
            private bool SearchAvailable => Scrollable && SearchField != null;

            public override bool CanScrollVertically()
            {
                return Scrollable;
            }

            /// <summary>
            /// A non-scrollable grid always reports auto-measure, so RecyclerView sizes it from the
            /// laid-out children and it grows to fit all rows.
            /// </summary>
            public override bool AutoMeasureEnabled
            {
                get
                {
                    return !Scrollable || base.AutoMeasureEnabled;
                }
                set
                {
                    base.AutoMeasureEnabled = value;
                }
            }

            public ISearchWidgetViewModel SearchField
            {
                get => _searchField;
                // A search model that already has an active search starts revealed and active, so
                // the next OnLayoutChildren opens the grid with the search row fully shown.
                set
                {
                    _searchField = value;
                    if (_searchField?.HasActiveSearch == true)
                    {
                        _searchRevealed = true;
                        _searchActive = true;
                    }
                }
            }

            public override RecyclerView.LayoutParams GenerateDefaultLayoutParams()
            {
                return new RecyclerView.LayoutParams(RecyclerView.LayoutParams.WrapContent, RecyclerView.LayoutParams.WrapContent);
            }

            /// <summary>
            /// Only stores the values; they take effect on the next layout pass.
            /// </summary>
            public void SetLayout(int columnCount, int itemSize, int spacing, int searchHeight)
            {
                _columnCount = columnCount;
                _itemSize = itemSize;
                _itemSpacing = spacing;
                _searchHeight = searchHeight;
            }

            /// <summary>
            /// Rebuilds the grid geometry from the current item count and then refills from
            /// scratch.
            /// </summary>
            public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
            {
                // With an empty adapter, all children are dropped and the offset resets, so no
                // search row and no rows remain.
                if (ItemCount == 0)
                {
                    DetachAndScrapAttachedViews(recycler);
                    _offset = 0;
                    OffsetChildrenVertical(0);
                    return;
                }

                // The search item is not a tile, so it is left out of the row count.
                var itemCount = SearchAvailable ? ItemCount - 1 : ItemCount;
                if (itemCount == 0 || _columnCount == 0)
                {
                    _rowCount = 0;
                    _contentHeight = 0;
                }
                else
                {
                    // Ceiling division: 7 tiles in 3 columns give (7 - 1) / 3 + 1 = 3 rows.
                    _rowCount = (itemCount - 1) / _columnCount + 1;
                    _contentHeight = CalculatePosition(_rowCount);
                }

                // When the search row has been revealed and the grid sits at the top, layout
                // starts with the search row fully shown.
                if (_searchRevealed && _offset == 0)
                {
                    _offset = -_searchHeight;
                }

                // Clamps the offset to the grid's maximum, for example 340 - 300 = 40 for a 300 px
                // view. Negative offsets pass through, because Min keeps the smaller value.
                _offset = Math.Min(_offset, Math.Max(0, _contentHeight - Height));

                // Resetting the range stops Fill from returning early after every child has just
                // been scrapped.
                _firstVisibleRowIndex = -1;
                _lastVisibleRowIndex = -1;
                DetachAndScrapAttachedViews(recycler);
                Fill(recycler);
            }

            /// <summary>
            /// Positions the search row first, then walks the rows that were visible or are now
            /// visible, and finally trims the scrap list.
            /// </summary>
            private void Fill(RecyclerView.Recycler recycler)
            {
                if (SearchAvailable)
                {
                    // The search item is always adapter position 0 when SearchAvailable is true.
                    var searchView = FindViewByPosition(0);
                    if (_offset < 0)
                    {
                        if (searchView == null)
                        {
                            searchView = recycler.GetViewForPosition(0);
                            AddView(searchView);
                            // Exact width and unspecified height let the search view's own
                            // OnMeasure pick its height from padding and box height.
                            searchView.Measure(
                                MeasureSpec.MakeMeasureSpec(Width, MeasureSpecMode.Exactly),
                                MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                        }

                        // The search view's bottom edge sits at -_offset, directly above the first
                        // row's spacing: with offset -50 and height 80, y = -30 and the view spans
                        // -30..50.
                        var y = -searchView.MeasuredHeight - _offset;
                        LayoutDecorated(searchView, 0, y, searchView.MeasuredWidth, y + searchView.MeasuredHeight);
                    }
                    else if (searchView != null)
                    {
                        // At offset 0 or more, the search view stays attached but is parked just
                        // above the top edge, out of sight.
                        LayoutDecorated(searchView, 0, -searchView.MeasuredHeight, searchView.MeasuredWidth, 0);
                    }
                }

                if (_rowCount == 0 || _columnCount == 0)
                {
                    return;
                }

                if (!DetermineVisibleRows(out var start, out var end))
                {
                    return;
                }

                // The visible rows did not change; ScrollVerticallyBy has already shifted the
                // attached children, so nothing needs adding or scrapping.
                if (_firstVisibleRowIndex == start && _lastVisibleRowIndex == end)
                {
                    return;
                }

                // Rows leaving the range are scrapped and rows in the new range are added or laid
                // out again; rows outside both ranges are skipped.
                for (int row = 0; row < _rowCount; row++)
                {
                    if (row < _firstVisibleRowIndex && row < start ||
                        row > _lastVisibleRowIndex && row > end)
                    {
                        // This row is outside both the previously and the newly visible area.
                        continue;
                    }

                    // Rows use content coordinates; only a scrollable grid shifts them by the
                    // offset.
                    var top = CalculatePosition(row);
                    if (Scrollable)
                    {
                        top -= _offset;
                    }

                    for (int column = 0; column < _columnCount; column++)
                    {
                        // Adapter position of the cell: with 4 columns, row 2 and column 1 give 9,
                        // or 10 when the search item takes position 0.
                        var index = row * _columnCount + column;
                        if (SearchAvailable)
                        {
                            ++index;
                        }

                        // The last row may be partly filled, so cells past the item count stay
                        // empty.
                        if (index >= ItemCount)
                        {
                            continue;
                        }

                        if (row < start || row > end)
                        {
                            // Item is outside the visible area. Check if we have it
                            // loaded in memory and remove/recycle it if we do.
                            var view = FindViewByPosition(index);
                            if (view != null)
                            {
                                DetachAndScrapView(view, recycler);
                            }
                        }
                        else
                        {
                            // Item is within the newly visible area. Check to see if
                            // we have it already loaded in memory, otherwise add it.
                            var view = FindViewByPosition(index);
                            if (view == null)
                            {
                                view = recycler.GetViewForPosition(index);
                                AddView(view);
                                // The tile's own OnMeasure sizes it to the icon size; its final
                                // bounds come from LayoutDecorated as an _itemSize square.
                                MeasureChild(view, _itemSize, _itemSize);
                            }

                            // Columns use the same spacing formula as rows: column 2 with 100 px
                            // tiles and 10 px spacing starts at 230.
                            var left = CalculatePosition(column);
                            LayoutDecorated(view, left, top, left + _itemSize, top + _itemSize);
                        }
                    }
                }

                _firstVisibleRowIndex = start;
                _lastVisibleRowIndex = end;

                // Keeps at most two rows' worth of scrapped views and sends the rest to the
                // recycled view pool.
                if (recycler.ScrapList.Count > _columnCount * 2)
                {
                    var extraRecycledViews = new List<RecyclerView.ViewHolder>(recycler.ScrapList.Skip(_columnCount * 2));
                    foreach (var viewHolder in extraRecycledViews)
                    {
                        recycler.RecycleView(viewHolder.ItemView);
                    }
                }
            }

            /// <summary>
            /// Returns the first and last row that overlap 0..Height, or false when none do.
            /// </summary>
            private bool DetermineVisibleRows(out int firstVisibleRowIndex, out int lastVisibleRowIndex)
            {
                firstVisibleRowIndex = -1;
                lastVisibleRowIndex = -1;

                // A non-scrollable grid sizes itself to its content, so every row counts as
                // visible.
                if (!Scrollable)
                {
                    if (_rowCount == 0)
                    {
                        return false;
                    }

                    firstVisibleRowIndex = 0;
                    lastVisibleRowIndex = _rowCount - 1;
                    return true;
                }

                // Linear scan. With 100 px tiles, 10 px spacing, offset 150 and Height 300, row 0
                // ends at -40 and is skipped. Rows 1 to 4 start at -30, 80, 190 and 300 and are
                // visible. Row 5 starts at 410 and stops the scan.
                for (int index = 0; index < _rowCount; index++)
                {
                    var 
                        rowTop = CalculatePosition(index) - _offset;
                    if (rowTop + _itemSize < 0)
                    {
                        // Ignore invisible lines before view range start
                        continue;
                    }
                    else if (rowTop > Height)
                    {
                        // Early exit when app reaches over edge of visible range
                        return firstVisibleRowIndex >= 0;
                    }
                    else
                    {
                        if (firstVisibleRowIndex < 0)
                        {
                            firstVisibleRowIndex = index;
                        }

                        lastVisibleRowIndex = index;
                    }
                }

                return firstVisibleRowIndex >= 0;
            }

            /// <summary>
            /// Gives the leading spacing plus index cells, each with its trailing spacing. It
            /// serves for rows, for columns and, with the row count, for the total content height.
            /// </summary>
            private int CalculatePosition(int index)
            {
                return index * (_itemSize + _itemSpacing) + _itemSpacing;
            }

            /// <summary>
            /// Under auto-measure, a non-empty non-scrollable grid gets two extra spacings of
            /// height.
            /// </summary>
            public override void SetMeasuredDimension(int widthSize, int heightSize)
            {
                if (!Scrollable && heightSize > 0)
                {
                    heightSize += _itemSpacing * 2;
                }

                base.SetMeasuredDimension(widthSize, heightSize);
            }

            /// <summary>
            /// The scroll indicator values are extent = view height, offset = _offset and range =
            /// content height; all three are zero when not scrollable.
            /// </summary>
            public override int ComputeVerticalScrollExtent(RecyclerView.State state)
            {
                if (!Scrollable)
                {
                    return 0;
                }

                return Height;
            }

            public override int ComputeVerticalScrollOffset(RecyclerView.State state)
            {
                if (!Scrollable)
                {
                    return 0;
                }

                return _offset;
            }

            public override int ComputeVerticalScrollRange(RecyclerView.State state)
            {
                if (!Scrollable)
                {
                    return 0;
                }

                return _contentHeight;
            }

            /// <summary>
            /// Moves the offset by dy within its limits, shifts the attached children, refills, and
            /// returns the pixels actually consumed.
            /// </summary>
            public override int ScrollVerticallyBy(int dy, RecyclerView.Recycler recycler, RecyclerView.State state)
            {
                if (ItemCount == 0 || _columnCount == 0 || _contentHeight == 0 || !Scrollable)
                {
                    return 0;
                }

                var newOffset = _offset;
                newOffset += dy;

                // A negative dy drags content downward. Going above the top opens the search row
                // only if it is already revealed or the touch began at the top, and never further
                // than -_searchHeight.
                if (newOffset < 0)
                {
                    if (SearchAvailable && (_searchRevealed || (_touchedOnTop && dy < 0)))
                    {
                        _searchRevealed = true;
                        newOffset = Math.Max(-_searchHeight, newOffset);
                    }
                    else
                    {
                        newOffset = 0;
                    }
                }

                var maxOffset = 0;
                // While search is active, the search row adds to the range. Content 340, search 60
                // and Height 300 give (400 - 300) - 60 = 40. Content 200 gives max(0, -40) - 60 =
                // -60, so the search row cannot be scrolled away.
                if (_searchActive)
                {
                    var searchContentHeight = _searchHeight + _contentHeight;
                    maxOffset = Math.Max(0, searchContentHeight - Height) - _searchHeight;
                }
                else
                {
                    maxOffset = Math.Max(0, _contentHeight - Height);
                }

                newOffset = Math.Min(newOffset, maxOffset);
                // The top-touch allowance only applies to the first scroll after a touch-down.
                _touchedOnTop = false;

                var consumed = newOffset - _offset;
                if (consumed != 0)
                {
                    _offset = newOffset;
                    // Children move opposite to the offset change; Fill then adds or scraps the
                    // rows crossing the edges.
                    OffsetChildrenVertical(-consumed);
                }

                Fill(recycler);
                return consumed;
            }

            /// <summary>
            /// When a reveal gesture comes to rest, the search becomes active and the wider scroll
            /// limits apply from then on.
            /// </summary>
            public override void OnScrollStateChanged(int state)
            {
                if (state == RecyclerView.ScrollStateIdle && _searchRevealed && !_searchActive)
                {
                    _searchActive = true;
                }

                base.OnScrollStateChanged(state);
            }

            /// <summary>
            /// Called by the outer view on each ACTION_DOWN, so a drag starting at the very top can
            /// open the search row.
            /// </summary>
            public void OnTouchDown()
            {
                if (_offset == 0)
                {
                    _touchedOnTop = true;
                }
            }
        }

        /// <summary>
        /// Puts the search view model at position 0, ahead of the bound item source, when search is
        /// included; all other positions shift by one.
        /// </summary>
        private sealed class AppNetworkGridAdapter : BindableRecyclerViewAdapter
        {
            private const int VIEWTYPE_SEARCH = 0;
            private const int VIEWTYPE_APP = 1;

            private bool SearchAvailable => IncludeSearchField && SearchField != null;

            /// <summary>
            /// Adds one position for the search item, matching the layout manager's ItemCount - 1
            /// tile count.
            /// </summary>
            public override int ItemCount => base.ItemCount + (SearchAvailable ? 1 : 0);

            public ISearchWidgetViewModel SearchField { get; set; }
            public bool IncludeSearchField { get; set; }

            public AppNetworkGridAdapter()
            {
                // Stable ids let RecyclerView keep views tied to the same items across data
                // changes.
                HasStableIds = true;
            }

            /// <summary>
            /// The id is the hash code of the item at that position, including the search model at
            /// position 0.
            /// </summary>
            public override long GetItemId(int position)
            {
                return GetItemSource(position).GetHashCode();
            }

            public override int GetItemViewType(int position)
            {
                if (SearchAvailable && position == 0)
                {
                    return VIEWTYPE_SEARCH;
                }

                return VIEWTYPE_APP;
            }

            /// <summary>
            /// Maps adapter positions to source items, undoing the one-position shift caused by the
            /// search item.
            /// </summary>
            protected override object GetItemSource(int position)
            {
                if (!SearchAvailable)
                {
                    return base.GetItemSource(position);
                }

                if (position == 0)
                {
                    return SearchField;
                }

                return base.GetItemSource(position - 1);
            }

            /// <summary>
            /// Each view type gets its own view class and bindings; the bound data arrives through
            /// the holder.
            /// </summary>
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                if (SearchAvailable && viewType == VIEWTYPE_SEARCH)
                {
                    var searchView = new AppNetworkGridSearchView(parent.Context);
                    SetupSearchBindings(searchView);
                    return new BindableRecyclerViewHolder(searchView);
                }
                else
                {
                    var itemView = new AppNetworkGridItemView(parent.Context);
                    SetupItemBindings(itemView);
                    return new BindableRecyclerViewHolder(itemView);
                }
            }

            /// <summary>
            /// Binds the search box to the whole search view model in both directions.
            /// </summary>
            private void SetupSearchBindings(AppNetworkGridSearchView searchView)
            {
                var bindingSet = searchView.CreateBindingSet<AppNetworkGridSearchView, ISearchWidgetViewModel>();

                bindingSet
                    .Bind(searchView.SearchBox).For("SearchBoxControlWidget")
                    .To(vm => vm).TwoWay();

                bindingSet.Apply();
            }

            /// <summary>
            /// Tile bindings are all one-way. The colors pass through the AndroidColor converter,
            /// and the name drives both the drawn title and the accessibility description.
            /// </summary>
            private void SetupItemBindings(AppNetworkGridItemView itemView)
            {
                var bindingSet = itemView.CreateBindingSet<AppNetworkGridItemView, AppNetworkItemViewModel>();

                bindingSet.Bind(itemView).For("BackgroundColor")
                    .To(vm => vm.Color).WithConversion("AndroidColor", null).OneWay();
                bindingSet.Bind(itemView).For(v => v.Title)
                    .To(vm => vm.Name).OneWay();
                bindingSet.Bind(itemView).For(v => v.TitleColor)
                    .To(vm => vm.TextColor).WithConversion("AndroidColor", null).OneWay();
                bindingSet.Bind(itemView.ImageView).For("CrossImage")
                    .To(vm => vm.Icon).OneWay();
                bindingSet.Bind(itemView).For("ContentDescription")
                    .To(vm => vm.Name).OneWay();

                bindingSet.Apply();
            }
        }

        /// <summary>
        /// Holds one search box inset by the app selector search margin; its height is the box
        /// height plus the top and bottom margin.
        /// </summary>
        private sealed class AppNetworkGridSearchView : BindingOwnerViewGroupAdapterItem
        {
            private readonly AndroidX.Core.Graphics.Insets _paddings;

            public SearchBoxControl SearchBox { get; private set; }

            public AppNetworkGridSearchView(Context context) : base(context)
            {
                // The margins are converted to pixels once, at construction.
                _paddings = Dimensions.AppSelectorSearchBoxMargin.ToNativeThickness(Context);

                SearchBox = new SearchBoxControl(context);
                AddView(SearchBox);
            }

            protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
            {
                // With an unspecified width there is nothing to size against, so the view measures
                // 0 x 0, as does a view whose box has been disposed.
                bool nothingToMeasure = SearchBox == null ||
                                        MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified;
                if (nothingToMeasure)
                {
                    SetMeasuredDimension(0, 0);
                    return;
                }

                var desiredWidth = MeasureSpec.GetSize(widthMeasureSpec);
                // The box gets the width minus the horizontal margins, never below zero: 400 px
                // with 16 px on each side leaves 368 px.
                var widthControlSpec = MeasureSpec.MakeMeasureSpec(Math.Max(0, desiredWidth - _paddings.Left - _paddings.Right), MeasureSpecMode.Exactly);
                var heightControlSpec = MeasureSpec.MakeMeasureSpec(Context.ConvertPointsToPixels(Dimensions.SearchBoxControlHeight),
                    MeasureSpecMode.Exactly);
                SearchBox.Measure(widthControlSpec, heightControlSpec);

                SetMeasuredDimension(desiredWidth, _paddings.Top + SearchBox.MeasuredHeight + _paddings.Bottom);
            }

            /// <summary>
            /// The box sits at the top-left margin, using the size chosen in OnMeasure.
            /// </summary>
            protected override void OnLayout(bool changed, int l, int t, int r, int b)
            {
                SearchBox?.Layout(_paddings.Left, _paddings.Top, _paddings.Left + SearchBox.MeasuredWidth,
                    _paddings.Top + SearchBox.MeasuredHeight);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Drops the box reference so that later measure and layout calls skip it.
                    SearchBox = null;
                }

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Tile view that centres an icon child and draws its title text directly on the canvas
        /// below the icon.
        /// </summary>
        private sealed class AppNetworkGridItemView : BindingOwnerViewGroupAdapterItem
        {
            /// <summary>
            /// OnLayout and OnDraw lift the icon and label block by the view height divided by this
            /// value, when there is room.
            /// </summary>
            private const int OFFSET_HEIGHT_FACTOR = 36;

            private readonly int _iconSize;
            private readonly int _titlePadding;

            /// <summary>
            /// Set only by the TitleColor setter; until then OnDraw draws no label.
            /// </summary>
            private TextPaint _textPaint;
            private string _title;
            private global::Android.Graphics.Color _titleColor;

            public FixedSizeImageView ImageView { get; }

            public string Title
            {
                get => _title;
                set
                {
                    _title = value;
                    Invalidate();
                }
            }

            public global::Android.Graphics.Color TitleColor
            {
                get => _titleColor;
                set
                {
                    _titleColor = value;
                    // Every color change builds a new paint with the tiny font size and standard
                    // typeface, so the label is measured with the current font.
                    _textPaint = new TextPaint(PaintFlags.AntiAlias)
                    {
                        TextSize = Context.ConvertPointsToPixels(Dimensions.FontSizeTiny),
                        TextAlign = Paint.Align.Left,
                        Color = value
                    };
                    _textPaint.SetTypeface(TypefaceProvider.Get(Context, DorvaLin.Core.Framework.Common.Drawing.CrossFontStyle.Standard));
                    Invalidate();
                }
            }

            public AppNetworkGridItemView(Context context) : base(context)
            {
                // Icon size comes from the theme applied in CreateContext.
                _iconSize = Context.GetThemedPixelDimension(Resource.Attribute.AppSelectorItemIconSize);

                _titlePadding = Context.ConvertPointsToPixels(Dimensions.AppSelectorLabelHorizontalPadding);

                ImageView = new FixedSizeImageView(context);
                AddView(ImageView);
            }

            /// <summary>
            /// Ignores the specs and always measures the tile to the icon size; the layout manager
            /// sets the actual cell bounds.
            /// </summary>
            protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
            {
                var childSpec = MeasureSpec.MakeMeasureSpec(_iconSize, MeasureSpecMode.Exactly);
                ImageView.Measure(childSpec, childSpec);

                SetMeasuredDimension(_iconSize, _iconSize);
            }

            protected override void OnLayout(bool changed, int l, int t, int r, int b)
            {
                var width = r - l;
                var height = b - t;

                var iconTop = CalculateIconTop(height);
                // Centres the icon horizontally in the cell.
                var iconLeft = (width - ImageView.MeasuredWidth) / 2;
                ImageView.Layout(iconLeft, iconTop, iconLeft + ImageView.MeasuredWidth, iconTop + ImageView.MeasuredHeight);
            }

            protected override void OnDraw(global::Android.Graphics.Canvas canvas)
            {
                base.OnDraw(canvas);

                var label = Title;
                if (_textPaint == null || string.IsNullOrEmpty(label))
                {
                    return;
                }

                // The baseline lies one text-line height below the icon's bottom edge.
                var labelBaseline = CalculateIconTop(canvas.Height) +
                    ImageView.MeasuredHeight + _textPaint.Descent() - _textPaint.Ascent();

                // The label may use the width minus padding on both sides: 120 px with 8 px
                // padding leaves 104 px.
                var maxTextWidth = canvas.Width - _titlePadding * 2;
                var labelWidth = _textPaint.MeasureText(label);
                if (labelWidth > maxTextWidth)
                {
                    label = TextUtils.Ellipsize(label, _textPaint, maxTextWidth, TextUtils.TruncateAt.End);
                    // Ellipsizing can give an empty string, and then no label is drawn.
                    if (string.IsNullOrEmpty(label))
                    {
                        return;
                    }

                    labelWidth = _textPaint.MeasureText(label);
                }

                // Centres the label, ellipsized or not, horizontally.
                var labelLeft = (canvas.Width - labelWidth) / 2;
                canvas.DrawText(label, labelLeft, labelBaseline, _textPaint);
            }

            /// <summary>
            /// Centres the icon plus one text line vertically and then lifts the block by height /
            /// 36. A 144 px cell with a 64 px icon and 20 px text gives (144 - 64 - 20) / 2 = 30,
            /// less 4, which is 26. When the centred top is smaller than the lift, it is kept
            /// unchanged.
            /// </summary>
            private int CalculateIconTop(int height)
            {
                var textHeight = (int)(_textPaint.Descent() - _textPaint.Ascent());
                var iconTop = (height - ImageView.MeasuredWidth - textHeight) / 2;
                var offset = height / OFFSET_HEIGHT_FACTOR;
                if (iconTop < offset)
                {
                    return iconTop;
                }

                return iconTop - offset;
            }
        }

        /// <summary>
        /// Exact-width measuring fills the provider, and its SizesChanged event drives the layout
        /// manager's sizes.
        /// </summary>
        private IAppSelectorSizeProvider _sizeProvider;
        private bool _scrollable;

        public IAppSelectorSizeProvider SizeProvider
        {
            get { return _sizeProvider; }
            // Moves the SizesChanged handler from the old provider to the new one, then applies
            // the current sizes at once.
            set
            {
                if (_sizeProvider != null)
                {
                    _sizeProvider.SizesChanged -= OnSizesChanged;
                }

                _sizeProvider = value;

                if (_sizeProvider != null)
                {
                    _sizeProvider.SizesChanged += OnSizesChanged;
                }

                UpdateSizes();
            }
        }

        /// <summary>
        /// Forwards the value to the adapter and the layout manager that already exist; the
        /// property holds no copy of its own, and the getter reads it from the adapter.
        /// </summary>
        public ISearchWidgetViewModel SearchField
        {
            get => (Adapter as AppNetworkGridAdapter)?.SearchField;
            set
            {
                if (Adapter is AppNetworkGridAdapter adapter)
                {
                    adapter.SearchField = value;
                }
                if (GetLayoutManager() is AppNetworkGridLayoutManager layoutManager)
                {
                    layoutManager.SearchField = value;
                }
            }
        }

        public bool Scrollable
        {
            get
            {
                return _scrollable;
            }
            // A scrollable grid keeps a fixed size and turns off nested scrolling. A
            // non-scrollable one takes part in its parent's nested scrolling and drops the search
            // item from the adapter.
            set
            {
                _scrollable = value;
                HasFixedSize = value;
                NestedScrollingEnabled = !value;
                if (Adapter is AppNetworkGridAdapter adapter)
                {
                    adapter.IncludeSearchField = value;
                }
                if (GetLayoutManager() is AppNetworkGridLayoutManager layoutManager)
                {
                    layoutManager.Scrollable = value;
                }
            }
        }

        #region constructor

        /// <summary>
        /// Builds a centred message view whose top padding clears the search row area plus the
        /// message margin.
        /// </summary>
        public TextView CreateMessageView()
        {
            var result = new AppCompatTextView(Context) { Gravity = GravityFlags.CenterHorizontal }; ;
            result.SetTextSize(ComplexUnitType.Dip, (float)Dimensions.FontSizeNormal);
            var searchTopOverlay = Context.ConvertPointsToPixels(Dimensions.AppSelectorSearchBoxMargin.Top + Dimensions.SearchBoxControlHeight +
                Dimensions.AppSelectorSearchBoxMargin.Bottom);
            var msgMargin = Dimensions.AppSelectorMessageMargin.ToNativeThickness(Context);
            var marginTop = searchTopOverlay + msgMargin.Top;
            result.SetPadding(msgMargin.Left, marginTop, msgMargin.Right, msgMargin.Bottom);
            return result;
        }

        /// <summary>
        /// Wraps the context in this view's style so that themed attributes, such as the tile icon
        /// size, resolve from it.
        /// </summary>
        private static Context CreateContext(Context context)
        {
            return new AndroidX.AppCompat.View.ContextThemeWrapper(context, _Microsoft.Android.Resource.Designer.Resource.Style.AppNetworkGridView);
        }

        public AppNetworkGridView(Context context) : base(CreateContext(context))
        {
            Setup();
        }

        public AppNetworkGridView(Context context, IAttributeSet attrs) : base(CreateContext(context), attrs)
        {
            Setup();
        }

        public AppNetworkGridView(Context context, IAttributeSet attrs, int defStyle) : base(CreateContext(context), attrs, defStyle)
        {
            Setup();
        }

        /// <summary>
        /// Starts non-scrollable. With no item animator, items are not animated on add, remove or
        /// change.
        /// </summary>
        private void Setup()
        {
            Scrollable = false;
            SetItemAnimator(null);
        }

        #endregion

        protected override BindableRecyclerViewAdapter CreateAdapter()
        {
            return new AppNetworkGridAdapter();
        }

        protected override LayoutManager CreateLayoutManager()
        {
            return new AppNetworkGridLayoutManager();
        }

        /// <summary>
        /// An exact, non-zero width lets the provider recalculate sizes in points before
        /// RecyclerView measures with them.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var widthMode = MeasureSpec.GetMode(widthMeasureSpec);

            if (widthMode == MeasureSpecMode.Exactly)
            {
                var measuredWidth = MeasureSpec.GetSize(widthMeasureSpec);

                // If the width has been provided externally determine all sizes nicely
                if (measuredWidth > 0)
                {
                    var widthInPoints = Context.ConvertPixelsToPoints(measuredWidth);

                    SizeProvider?.CalculateSizes(widthInPoints);
                }
            }

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        private void OnSizesChanged(object sender, EventArgs eventArgs)
        {
            UpdateSizes();
        }

        private void UpdateSizes()
        {
            // Does nothing without a provider, without this grid's layout manager, or when the
            // provider reports zero columns, which keeps the layout manager's earlier values.
            if (SizeProvider == null || !(GetLayoutManager() is AppNetworkGridLayoutManager layoutManager))
            {
                return;
            }

            var columns = SizeProvider.NumberOfColumns;
            if (columns == 0)
            {
                return;
            }

            var apSize = Context.ConvertPointsToPixels(SizeProvider.DesiredInAppSize);
            var spacing = Context.ConvertPointsToPixels(SizeProvider.DesiredSpacing);
            // The search row height is the form margin plus the search box height, in pixels.
            var searchHeight = Context.ConvertPointsToPixels(Dimensions.FormMargin + Dimensions.SearchBoxControlHeight);
            layoutManager.SetLayout(columns, apSize, spacing, searchHeight);
        }

        /// <summary>
        /// Watches each touch-down without intercepting it, so the layout manager knows whether the
        /// gesture began at the top.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent motionEvent)
        {
            if (motionEvent != null && motionEvent.ActionMasked == MotionEventActions.Down)
            {
                (GetLayoutManager() as AppNetworkGridLayoutManager)?.OnTouchDown();
            }

            return base.OnInterceptTouchEvent(motionEvent);
        }

        protected override void Dispose(bool disposing)
        {
            // Setting SizeProvider to null unhooks the handler from the provider's SizesChanged
            // event.
            if (disposing)
            {
                // Manually perform removal of the size provider
                // to avoid any unnatural retaining of strong references
                SizeProvider = null;
            }

            base.Dispose(disposing);
        }
    }
}
