/*
 * Arranges a search widget, a web frame (the "My Day" widget) and a suggested-records container in
 * one to three columns. Which layout is used depends on the available width and on whether the
 * frame has a valid URL. Measure computes every child rectangle and stores it in fields. Layout
 * then only applies the stored rectangles, so Measure must run before Layout. Property listeners
 * on the search term and on the frame's size and URL change visibility or trigger a new layout. A
 * change in column count updates the background colour and the nested SuggestedRecordsLayouter.
 */
using System;
using VelreRa.Extensions;
using System.Linq;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using DorvaLin.Core.DSL.ViewModel.Widget.SmartSearch;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;
using DorvaLin.Core.Framework.WebApp.Styling;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.ViewModel.Widget.PicassoSearch
{
    public class PicassoSearchLayouter : Framework.Widget.Container.Layouter.LayouterBase
    {
        #region Fields

        /// <summary>
        /// Column widths are in layout units. A column narrower than MIN_COLUMN_WIDTH forces fewer
        /// columns, and MAX_COLUMN_WIDTH caps each column when the space is wide.
        /// </summary>
        private const int MIN_COLUMN_WIDTH = 300;
        private const int MAX_COLUMN_WIDTH = 450;
        /// <summary>
        /// SEARCHFIELD_HEIGHT is the top offset at which the frame and the suggested records begin,
        /// below the search field.
        /// </summary>
        private const int SEARCHFIELD_HEIGHT = 96;
        private const int MYDAY_INTERNAL_PADDING = 16;

        private readonly IWebAppStyleProvider _webAppStyleProvider;
        private bool _widgetEventsRegistered;
        private ICrossWidget _searchWidget;
        private ICrossWidget _myDayWidget;
        private ICrossWidget _suggestedRecordsWidget;
        /// <summary>
        /// These three rectangles are written by Measure and read by Layout.
        /// </summary>
        private CrossRect _searchWidgetRect;
        private CrossRect _myDayWidgetRect;
        private CrossRect _suggestedRecordsWidgetRect;
        private double _visibleHeight;
        private int _columnCount;
        private Color? _backgroundColor;
        private IDisposable _searchTermListener;
        private WebUserContentToken _autoResizerUserScriptToken;
        private WebUserContentToken _styleInjectorScriptToken;
        private IDisposable _myDaySizeListener;
        private IDisposable _myDayUrlListener;
  
        #endregion

        #region Properties

        /// <summary>
        /// The setter compares against the stored value, so OnColumnCountChanged fires only on a
        /// real change or after OnChildWidgetsChanged has reset the field to zero.
        /// </summary>
        public int ColumnCount
        {
            get => _columnCount;
            set
            {
                if (_columnCount == value)
                    return;

                _columnCount = value;
                OnColumnCountChanged();
            }
        }

        private bool SingleColumnMode => ColumnCount == 1;

        /// <summary>
        /// Suggested records take the columns the frame does not use, capped at two. With the frame
        /// visible, 3 columns give 2 and 2 columns give 1. Without the frame, 2 or more columns
        /// give 2.
        /// </summary>
        private int SuggestedRecordsColumnCount =>
            MyDayVisible
                ? ColumnCount <= 2 ? 1 : 2
                : ColumnCount <= 1 ? 1 : 2;

        private WebAppFrameViewModel MyDayViewModel => _myDayWidget?.ViewModel as WebAppFrameViewModel;

        /// <summary>
        /// The frame counts as visible only when its view model exists and reports a valid URL. A
        /// missing frame widget yields false.
        /// </summary>
        private bool MyDayVisible => MyDayViewModel?.UrlValid ?? false;

        /// <summary>
        /// This test uses width, not height. A frame with a valid URL but no requested height still
        /// counts as having a size.
        /// </summary>
        private bool MyDayHasSize => _myDayWidgetRect.Width > 0;
  
        #endregion
  
        #region Constructors

        public PicassoSearchLayouter(IWebAppStyleProvider webAppStyleProvider)
        {
            _webAppStyleProvider = webAppStyleProvider;

            // LayoutDependsOnVisibleSize matters because Measure uses the visible height both for
            // the search widget and as the minimum returned height.
            Padding = Dimensions.FormMargin;
            NeedsScroller = true;
            LayoutDependsOnVisibleSize = true;
        }
  
        #endregion

        #region OnChildWidgetsChanged

        protected override void OnChildWidgetsChanged()
        {
            base.OnChildWidgetsChanged();

            // Each role is filled by the first child whose view model has the matching type. A
            // role with no such child stays null, and every later use is null-checked.
            _searchWidget = ChildWidgets.FirstOrDefault(widget => widget.ViewModel is SmartSearchTableViewModel);
            _myDayWidget = ChildWidgets.FirstOrDefault(widget => widget.ViewModel is WebAppFrameViewModel);
            _suggestedRecordsWidget = ChildWidgets.FirstOrDefault(widget => widget.ViewModel is SuggestedRecordsViewModel);

            // Listeners and user scripts are registered only on the first call, against the
            // widgets found at that time.
            if (!_widgetEventsRegistered)
            {
                RegisterToWidgetEvents();
                _widgetEventsRegistered = true;
            }

            // the column count needs to be re-evaluated in OnMeasure. setting it to zero 
            // ensures that it will be recalculated even if it hasn't changed (e.g. from two-column to two-column)
            _columnCount = 0;
        }
        #endregion

        #region OnMeasure, OnLayout

        public override CrossSize Measure(CrossSizeSpec sizeSpec, CrossSize actualSize, CrossSize visibleSize)
        {
            // Without a definite width or a positive visible height, nothing is computed.
            // _visibleHeight then keeps its previous value, which Layout checks.
            if (sizeSpec.WidthSpec.Unspecified || visibleSize.Height <= 0)
                return CrossSize.Empty;

            var totalWidth = sizeSpec.WidthSpec.Dimension;
            _visibleHeight = visibleSize.Height;
            // The column count must be set before the width and rectangle calculations, because
            // they all branch on SingleColumnMode and SuggestedRecordsColumnCount.
            ColumnCount = CalculateColumnCount(totalWidth);

            var columnWidth = CalculateColumnWidth(totalWidth);
            // The frame rectangle is computed before the suggested-records rectangle, because the
            // latter is placed to its right or below it.
            _myDayWidgetRect = CalculateMyDayWidgetRect(columnWidth);
            _suggestedRecordsWidgetRect = CalculateSuggestedRecordsWidgetRect(columnWidth);
            var contentWidth = CalculateContentWidth();
            _searchWidgetRect = CalculateSearchWidgetRect(totalWidth, contentWidth);

            // Centering is done before measuring. The rectangles rebuilt later keep their origins,
            // so the horizontal offset survives.
            if (!SingleColumnMode)
                CenterWidgets(totalWidth, contentWidth);

            var searchSizeSpec = new CrossSizeSpec(CrossDimensionSpec.CreateExact(_searchWidgetRect.Width), CrossDimensionSpec.CreateExact(_searchWidgetRect.Height));
            _searchWidget?.Measure(searchSizeSpec);

            var suggestedRecordsSizeSpec = new CrossSizeSpec(CrossDimensionSpec.CreateExact(_suggestedRecordsWidgetRect.Width), CrossDimensionSpec.CreateUnspecified());
            // The suggested-records height is unknown until the child measures itself at an exact
            // width and unspecified height. The result replaces the zero-height placeholder.
            if (_suggestedRecordsWidget != null)
                _suggestedRecordsWidgetRect = new CrossRect(_suggestedRecordsWidgetRect.Origin, _suggestedRecordsWidget.Measure(suggestedRecordsSizeSpec));

            // Alignment needs the measured suggested-records height, so it comes after that
            // measure and before the frame is measured at its final exact size.
            AlignMyDayWidgetHeight();

            var myDaySizeSpec = new CrossSizeSpec(CrossDimensionSpec.CreateExact(_myDayWidgetRect.Width), CrossDimensionSpec.CreateExact(_myDayWidgetRect.Height));
            _myDayWidget?.Measure(myDaySizeSpec);

            double totalHeight;
            if (SingleColumnMode)
            {
                // In one column the suggested records sit below the frame, so their bottom is the
                // content bottom.
                totalHeight = _suggestedRecordsWidgetRect.Top + _suggestedRecordsWidgetRect.Height;
            }
            else
            {
                var myDayBottom = _myDayWidgetRect.Top + _myDayWidgetRect.Height;
                var suggestedRecordsBottom = _suggestedRecordsWidgetRect.Top + _suggestedRecordsWidgetRect.Height;
                // In several columns the widgets sit side by side, and the taller of the two
                // determines the content height.
                totalHeight = Math.Max(myDayBottom, suggestedRecordsBottom);
            }

            var paddedTotalHeight = totalHeight + Padding;
            // The result is never shorter than the visible area, so the container and its
            // background fill the screen even with little content. Example: a visible height of
            // 800 with content ending at 600 and Padding 16 returns 800.
            var measuredHeight = Math.Max(_visibleHeight, paddedTotalHeight);
            return new CrossSize(totalWidth, measuredHeight);
        }

        public override void Layout(CrossRect rect)
        {
            // Layout is skipped until a Measure call has recorded a positive visible height.
            if (_visibleHeight <= 0)
                return;

            _searchWidget?.Layout(_searchWidgetRect);
            _myDayWidget?.Layout(_myDayWidgetRect);
            _suggestedRecordsWidget?.Layout(_suggestedRecordsWidgetRect);
        }
        #endregion

        #region CalculateHorizontalLayoutParams

        private int CalculateColumnCount(double totalWidth)
        {
            // Example with Padding and Spacing both 16. A total width below 648 gives one column.
            // Below 964 it gives two. From 964 on it gives three if the frame is visible,
            // otherwise two.
            if (totalWidth < MIN_COLUMN_WIDTH * 2 + Spacing + Padding * 2)
                return 1;

            if (totalWidth < MAX_COLUMN_WIDTH * 2 + Spacing * 2 + Padding * 2)
                return 2;

            return MyDayVisible ? 3 : 2;
        }

        private void OnColumnCountChanged()
        {
            UpdateBackgroundColor();
            UpdateSuggestedRecordsLayouter();
        }
   
        private double CalculateColumnWidth(double totalWidth)
        {
            // In several columns the width left after padding and gaps is split evenly and capped
            // at MAX_COLUMN_WIDTH. Example: a width of 1200 with three columns and Padding and
            // Spacing of 16 gives (1200 - 32 - 32) / 3 ≈ 378.7. A width of 1600 gives 512, which
            // is capped to 450.
            return SingleColumnMode
                ? totalWidth - Padding * 2
                : Math.Min((totalWidth - Padding * 2 - Spacing * (ColumnCount - 1)) / ColumnCount, MAX_COLUMN_WIDTH);
        }

        private CrossRect CalculateSearchWidgetRect(double totalWidth, double contentWidth)
        {
            var calculatedWidth = SingleColumnMode ? totalWidth : contentWidth;
            // The search widget starts at the top-left and spans the full visible height. The
            // other widgets start at SEARCHFIELD_HEIGHT within that area.
            return new CrossRect(0, 0, calculatedWidth, _visibleHeight);
        }

        private CrossRect CalculateMyDayWidgetRect(double columnWidth)
        {
            // A hidden frame gets an empty rectangle. Its zero width makes MyDayHasSize false, so
            // the suggested records move to the left edge.
            if (!MyDayVisible)
                return new CrossRect(default(CrossPoint), CrossSize.Empty);

            var origin = new CrossPoint(Padding, SEARCHFIELD_HEIGHT);
            var desiredSize = MyDayViewModel.RequestedSize;
            double height = 0;
            // A height is taken only from a requested height spec that is specified and not a root
            // spec. Otherwise the height stays 0, and AlignMyDayWidgetHeight may fill it in later.
            if (desiredSize != null && !desiredSize.HeightSpec.Unspecified && !(desiredSize.HeightSpec is CrossRootDimensionSpec))
                height = desiredSize.HeightSpec.Dimension;

            if (SingleColumnMode)
            {
                // In one column the frame is widened by MYDAY_INTERNAL_PADDING on each side and
                // moved up and left by the same amount. Example: a column width of 400 becomes
                // 432, starting at (Padding - 16, 80).
                origin = origin.Offset(-MYDAY_INTERNAL_PADDING, -MYDAY_INTERNAL_PADDING);
                columnWidth += MYDAY_INTERNAL_PADDING * 2;
            }
            var size = new CrossSize(columnWidth, height);
            return new CrossRect(origin, size);
        }

        private CrossRect CalculateSuggestedRecordsWidgetRect(double columnWidth)
        {
            // In several columns with a sized frame, the records start one Spacing to the right of
            // the frame. Otherwise they start at the left padding.
            var left = SingleColumnMode || !MyDayHasSize
                ? Padding
                : _myDayWidgetRect.Left + _myDayWidgetRect.Width + Spacing;

            // Only in one column with a sized frame are the records placed below it. In every
            // other case they start just under the search field.
            var top = SingleColumnMode && MyDayHasSize
                ? _myDayWidgetRect.Top + _myDayWidgetRect.Height + Spacing
                : SEARCHFIELD_HEIGHT;

            var origin = new CrossPoint(left, top);

            // The width spans the records' columns and the gaps between them. Example: two
            // 450-wide columns with Spacing 16 give 916. The height is a zero placeholder until
            // the child is measured.
            var totalWidth = SuggestedRecordsColumnCount * columnWidth + (SuggestedRecordsColumnCount - 1) * Spacing;
            var size = new CrossSize(totalWidth, 0);
            return new CrossRect(origin, size);
        }

        private double CalculateContentWidth()
        {
            // Example: a 450-wide frame, records 916 wide, and Padding and Spacing of 16 give a
            // content width of 450 + 916 + 32 + 16 = 1414.
            return !MyDayHasSize
                ? _suggestedRecordsWidgetRect.Width + Padding * 2
                : _myDayWidgetRect.Width + _suggestedRecordsWidgetRect.Width + Padding * 2 + Spacing;
        }

        private void AlignMyDayWidgetHeight()
        {
            if (MyDayViewModel != null)
            {
                // The frame's content is hidden in several columns when it has no height of its
                // own. The flag is set before any height is borrowed from the suggested records,
                // and is not revised afterwards.
                var hideContent = !SingleColumnMode && _myDayWidgetRect.Height <= 0;
                MyDayViewModel.ContentHidden = hideContent;
            }

            // no desired height for my day
            if (SingleColumnMode)
                return;

            // This is the space below the search field and above the bottom padding, clamped at
            // zero for very short views.
            var myDayVerticalSpace = Math.Max(_visibleHeight - SEARCHFIELD_HEIGHT - Padding, 0);

            // no vertical space to align my day with suggested records
            if (_myDayWidgetRect.Height > myDayVerticalSpace)
                return;

            var suggestedRecordsHeight = _suggestedRecordsWidgetRect.Height;

            // my day already as big as suggested records
            if (_myDayWidgetRect.Height > suggestedRecordsHeight)
                return;

            // The frame grows to the records' height but not beyond the visible space. Example:
            // visible height 800 and Padding 16 give 688 of space. A 300-high frame beside
            // 500-high records becomes 500. Beside 900-high records it becomes 688.
            var height = Math.Min(suggestedRecordsHeight, myDayVerticalSpace);
            _myDayWidgetRect = new CrossRect(_myDayWidgetRect.Origin, new CrossSize(_myDayWidgetRect.Width, height));
        }

        private void CenterWidgets(double visibleWidth, double contentWidth)
        {
            if (contentWidth >= visibleWidth)
                return;

            // All three rectangles move by the same amount, so the block stays together. Example:
            // a width of 1600 with content 1414 shifts everything right by 93.
            var offset = (visibleWidth - contentWidth) / 2;
            _searchWidgetRect = _searchWidgetRect.Offset(offset, 0);
            _myDayWidgetRect = _myDayWidgetRect.Offset(offset, 0);
            _suggestedRecordsWidgetRect = _suggestedRecordsWidgetRect.Offset(offset, 0);
        }

        private void UpdateSuggestedRecordsLayouter()
        {
            // The flag is passed on only when the suggested-records view model is a layoutable
            // container whose layouter is a SuggestedRecordsLayouter.
            var suggestedRecordsLayouter = (_suggestedRecordsWidget?.ViewModel as ILayoutableContainerViewModel)?.Layouter as SuggestedRecordsLayouter;
            if (suggestedRecordsLayouter != null)
            {
                suggestedRecordsLayouter.ForceSingleColumnMode = SingleColumnMode;
            }
        }
        #endregion

        #region Widget Events

        private void RegisterToWidgetEvents()
        {
            RegisterToSearchChanges();
            RegisterToMyDayChanges();
            RegisterContentModifiers();
        }

        private void UnregisterFromWidgetEvents()
        {
            UnregisterFromSearchChanges();
            UnregisterFromMyDayChanges();
            UnregisterContentModifiers();
        }
  
        public Color BackgroundColor
        {
            // Before any colour has been set, the getter reports the single-column colour.
            get { return _backgroundColor ?? Colors.PicassoSearchBackgroundSingleColumn; }
            set
            {
                // Equal values are skipped only after a colour has been stored, so the first
                // assignment always raises the change notification, even when it equals the
                // default.
                if (_backgroundColor.HasValue && _backgroundColor.Equals(value))
                    return;

                _backgroundColor = value;
                OnPropertyChanged();
            }
        }

        private void UpdateBackgroundColor()
        {
            BackgroundColor = SingleColumnMode
                  ? Colors.PicassoSearchBackgroundSingleColumn
                  : Colors.PicassoSearchBackgroundMultipleColumns;
        }

        private void RegisterToSearchChanges()
        {
            // Any earlier search listener is disposed first, so repeated registration leaves one
            // active listener.
            UnregisterFromSearchChanges();

            var smartSearchViewModel = _searchWidget?.ViewModel as SmartSearchTableViewModel;
            if (smartSearchViewModel == null)
                return;

            _searchTermListener = PropertyListener.Create(smartSearchViewModel,
                                                          viewModel => viewModel.SearchTerm,
                                                          OnSearchTermChanged);
        }

        private void UnregisterFromSearchChanges()
        {
            _searchTermListener?.Dispose();
            _searchTermListener = null;
        }

        private void OnSearchTermChanged(string searchTerm)
        {
            // A non-empty search term hides the frame and the suggested records and turns the
            // scroller off. Clearing the term shows both again and turns the scroller back on.
            var searchVisible = !String.IsNullOrEmpty(searchTerm);

            SetWidgetVisibility(_myDayWidget, !searchVisible);
            SetWidgetVisibility(_suggestedRecordsWidget, !searchVisible);
            NeedsScroller = !searchVisible;
        }

        private void SetWidgetVisibility(ICrossWidget widget, bool visible)
        {
            // A null widget, or a view model without visibility support, is left unchanged.
            var viewModelWithVisibility = widget?.ViewModel as IViewModelWithVisibility;
            if (viewModelWithVisibility != null)
                viewModelWithVisibility.Visibility = visible;
        }

        private void RegisterContentModifiers()
        {
            RegisterAutoResizer();
            RegisterStyles();
        }

        private void UnregisterContentModifiers()
        {
            UnregisterAutoResizer();
            UnregisterStyles();
        }

        private void RegisterAutoResizer()
        {
            if (MyDayViewModel == null)
                return;

            // The script is read as an embedded resource and registered on the frame. The returned
            // token is kept so that UnregisterAutoResizer can remove exactly this script.
            var autoResizerJs = this.ReadResourceStream("Widget.PicassoSearch", "MyDayAutoResizer.js").AsString();
            _autoResizerUserScriptToken = MyDayViewModel.RegisterUserScript(autoResizerJs);
        }

        private void UnregisterAutoResizer()
        {
            if (MyDayViewModel != null && _autoResizerUserScriptToken != null)
                MyDayViewModel.UnregisterUserContent(_autoResizerUserScriptToken);

            _autoResizerUserScriptToken = null;
        }

        private void RegisterStyles()
        {
            if (MyDayViewModel == null)
                return;

            var styleInjectorScriptBuilder = new StyleInjectorScriptBuilder();
            // A web font is added only when the style provider supplies a non-empty URL.
            if (!String.IsNullOrEmpty(_webAppStyleProvider.WebFontUrl))
            {
                styleInjectorScriptBuilder.AppendWebFont(_webAppStyleProvider.WebFontUrl);
            }

            // The provider's font family and sizes are passed to the frame's element as custom
            // properties. The line height reuses the medium font size.
            styleInjectorScriptBuilder.AppendStyle("my-day-element", true, styleCollection =>
            {
                styleCollection.AddStyle("--my-day-font-family", _webAppStyleProvider.FontFamily);
                styleCollection.AddStyle("--my-day-big-font-size", _webAppStyleProvider.FontSizeBig);
                styleCollection.AddStyle("--my-day-medium-font-size", _webAppStyleProvider.FontSizeMedium);
                styleCollection.AddStyle("--my-day-small-font-size", _webAppStyleProvider.FontSizeSmall);
                styleCollection.AddStyle("--my-day-list-item-line-height", _webAppStyleProvider.FontSizeMedium);
            });

            _styleInjectorScriptToken = MyDayViewModel.RegisterUserScript(styleInjectorScriptBuilder.Build());
        }

        private void UnregisterStyles()
        {
            if (MyDayViewModel != null && _styleInjectorScriptToken != null)
                MyDayViewModel.UnregisterUserContent(_styleInjectorScriptToken);

            _styleInjectorScriptToken = null;
        }

        private void RegisterToMyDayChanges()
        {
            if (MyDayViewModel == null)
                return;

            // A change of requested size or of URL triggers a new layout. The URL decides
            // MyDayVisible, which feeds the column count and the frame rectangle.
            _myDaySizeListener = PropertyListener.Create(MyDayViewModel,
                                                         viewModel => viewModel.RequestedSize,
                                                         OnMyDayChanged);

            _myDayUrlListener = PropertyListener.Create(MyDayViewModel,
                                                        viewModel => viewModel.Url,
                                                        OnMyDayChanged);
        }

        private void UnregisterFromMyDayChanges()
        {
            // Fields are nulled after disposal, so calling the unregister methods again does
            // nothing.
            _myDaySizeListener?.Dispose();
            _myDaySizeListener = null;

            _myDayUrlListener?.Dispose();
            _myDayUrlListener = null;
        }

        private void OnMyDayChanged()
        {
            TriggerLayout();
        }

        #endregion

        #region OnUnload

        public override void OnUnload()
        {
            // Listeners and user scripts are released before base unload, while the frame view
            // model is still reachable.
            UnregisterFromWidgetEvents();

            base.OnUnload();
        }
        #endregion
    }
}
