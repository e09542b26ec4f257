/*
 * Arranges up to three child widgets (a smart search table, a MyDay web app host and a suggested
 * records grid) inside a scrolling container, changing the arrangement with the available width.
 * Measure picks a column count from the width, derives a column width, places MyDay and the
 * suggestions below a fixed search-field band, centers them in multi-column mode and stores the
 * resulting rects, which Layout then applies. OnChildrenChanged finds the children by view model
 * type and re-attaches listeners. A non-empty search term hides MyDay and the suggestions, and a
 * MyDay URL change triggers a new layout. A change in column count updates the background color
 * and tells the suggestions layouter whether to collapse to one column.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.PicassoSearch
{
	using System;
	using VelreRa.Extensions;
	using Base.Resource;
	using Framework.Common.Binding;
	using Framework.Common.Geometry;
	using Framework.Common.View;
	using Framework.Widget;
	using Framework.Widget.Container;
	using Framework.Widget.Container.Layouter;
	using Framework.Widget.View;
	using Framework.WebApp.Styling;
	using Model.Widget.Definition.Embedded;
	using Embedded;
	using Embedded.UserContents;
	using SmartSearch;
	
	/// <summary>
	/// The layouter for a Picasso search.
	/// Depending on the size given it will align the blocks differently
	/// </summary>
	public class PicassoSearchLayouter : LayouterBase
	{
		private const int MIN_COLUMN_WIDTH = 300;
		/// <summary>
		/// Upper bound for a column in multi-column mode; any extra width ends up as centering
		/// margin.
		/// </summary>
		private const int MAX_COLUMN_WIDTH = 450;

		/// <summary>
		/// Top offset of the MyDay and suggestion blocks, which leaves this band to the search
		/// field; the search widget's own rect still covers the whole visible height.
		/// </summary>
		private const int SEARCHFIELD_HEIGHT = 96;
		/// <summary>
		/// In single column mode the MyDay rect is moved up and left by this amount and widened by
		/// twice this amount, so it reaches this far past the form padding on each side.
		/// </summary>
		private const int MYDAY_INTERNAL_PADDING = 16;

		private readonly IWebAppPlatformStyleProvider _webAppPlatformStyleProvider;

		/// <summary>
		/// Lets OnChildrenChanged detach the listeners of the previous children before it looks up
		/// new ones.
		/// </summary>
		private bool _widgetEventsRegistered;

		private ICrossWidgetView _searchWidgetView;
		private ICrossWidgetView _myDayWidgetView;
		private ICrossWidgetView _suggestedRecordsWidgetView;

		/// <summary>
		/// These rects are computed in Measure, adjusted by AlignMyDayWidgetHeight and
		/// CenterWidgets, and then passed unchanged to the children in Layout.
		/// </summary>
		private CrossRect _searchWidgetRect;
		private CrossRect _myDayWidgetRect;
		private CrossRect _suggestedRecordsWidgetRect;

		/// <summary>
		/// Set only by a Measure call that gets past its early return; Layout does nothing while
		/// this is zero or less.
		/// </summary>
		private double _visibleHeight;
		/// <summary>
		/// Zero means not yet computed. OnChildrenChanged writes zero directly, so the next Measure
		/// assigns a different value and OnColumnCountChanged runs again for the new children.
		/// </summary>
		private int _columnCount;
		private Color? _backgroundColor;

		private IDisposable _searchTermListener;
		private WebUserContentToken _autoResizerUserContentToken;
		private WebUserContentToken _styleUserContentToken;
		private IDisposable _myDaySizeListener;
		private IDisposable _myDayUrlListener;

		/// <summary>
		/// Gets or sets the amount of columns of this layouter
		/// </summary>
		public int ColumnCount
		{
			get { return _columnCount; }
			set
			{
				// Nothing changed
				if (_columnCount == value)
				{
					return;
				}

				_columnCount = value;
				// Reached only on a real change, so background color and suggestions mode are not
				// recomputed on every Measure.
				OnColumnCountChanged();
			}
		}

		/// <summary>
		/// Gets whether the layout is in single column mode or not.
		/// </summary>
		private bool SingleColumnMode => ColumnCount == 1;

		/// <summary>
		/// Gets the column count for the suggested records widget.
		/// </summary>
		private int SuggestedRecordsColumnCount
		{
			get
			{
				// Suggestions take two columns when there is room. A visible MyDay takes one
				// column, so three are needed: ColumnCount 2 gives 2 without MyDay but 1 with it,
				// and ColumnCount 3 gives 2.
				if (!MyDayVisible)
				{
					if (ColumnCount <= 1)
					{
						return 1;
					}

					return 2;
				}

				if (ColumnCount <= 2)
				{
					return 1;
				}

				return 2;
			}
		}

		/// <summary>
		/// Gets the view model of the MyDayWidget.
		/// </summary>
		private IWebAppHostViewModel MyDayViewModel => _myDayWidgetView?.ViewModel as IWebAppHostViewModel;

		/// <summary>
		/// False when there is no MyDay child, when its URL is not valid, or when loading failed.
		/// </summary>
		private bool MyDayVisible => MyDayViewModel?.UrlValid == true && !MyDayViewModel.LoadingFailed;

		/// <summary>
		/// Width is zero whenever MyDay is not visible, because CalculateMyDayWidgetRect returns an
		/// empty rect in that case.
		/// </summary>
		private bool MyDayHasSize => _myDayWidgetRect.Width > 0;

		public PicassoSearchLayouter(
			IWebAppPlatformStyleProvider webAppPlatformStyleProvider)
		{
			_webAppPlatformStyleProvider = webAppPlatformStyleProvider;
			Padding = Dimensions.FormMargin;
			NeedsScroller = true;
			LayoutDependsOnVisibleSize = true;
		}

		protected override void OnChildrenChanged()
		{
			base.OnChildrenChanged();

			if (_widgetEventsRegistered)
			{
				UnregisterFromWidgetEvents();
			}

			// Any of these can be null if no child has a matching view model; later uses check for
			// null.
			_searchWidgetView = FindChildWidgetWithViewModelType<SmartSearchTableViewModel>();
			_myDayWidgetView = FindChildWidgetWithViewModelType<IWebAppHostViewModel>();
			_suggestedRecordsWidgetView = FindChildWidgetWithViewModelType<SuggestedRecordsViewModel>();

			RegisterToWidgetEvents();

			// Force recalculation
			_columnCount = 0;
		}

		public override CrossSize Measure(
			CrossSizeSpec sizeSpec,
			CrossSize visibleSize)
		{
			// Returns without storing the visible height, so Layout keeps skipping until a Measure
			// has width and a visible area.
			if (sizeSpec.WidthSpec.Unspecified
			    || visibleSize.Height <= 0)
			{

				return CrossSize.Empty;
			}

			double totalWidth = sizeSpec.WidthSpec.Dimension;
			_visibleHeight = visibleSize.Height;

			// Order matters. The column count must be set before the width and rects, which read
			// SingleColumnMode. The MyDay rect must come before the suggestions, which are placed
			// beside or below it. The content width needs both.
			ColumnCount = CalculateColumnCount(totalWidth);
			double columnWidth = CalculateColumnWidth(totalWidth);

			_myDayWidgetRect = CalculateMyDayWidgetRect(columnWidth);
			_suggestedRecordsWidgetRect = CalculateSuggestedRecordsWidgetRect(columnWidth);

			double contentWidth = CalculateContentWidth();

			_searchWidgetRect = CalculateSearchWidgetRect(totalWidth, contentWidth);

			// Single column mode is not centered; its search widget already spans the total width.
			if (!SingleColumnMode)
			{
				CenterWidgets(totalWidth, contentWidth);
			}

			var searchWidgetSizeSpec = new CrossSizeSpec(
				CrossDimensionSpec.CreateExact(_searchWidgetRect.Width),
				CrossDimensionSpec.CreateExact(_searchWidgetRect.Height));
			_searchWidgetView?.Measure(searchWidgetSizeSpec);

			var suggestedRecordsSizeSpec = new CrossSizeSpec(
				CrossDimensionSpec.CreateExact(_suggestedRecordsWidgetRect.Width),
				CrossDimensionSpec.CreateUnspecified());
			// The suggestions' height comes from the child's own measurement under an unspecified
			// height, keeping the computed origin; without that child it stays zero.
			if (_suggestedRecordsWidgetView != null)
			{
				_suggestedRecordsWidgetRect = new CrossRect(
					_suggestedRecordsWidgetRect.Origin,
					_suggestedRecordsWidgetView.Measure(suggestedRecordsSizeSpec));
			}

			// Runs after the suggestions' height is known, so MyDay can be stretched to match it.
			AlignMyDayWidgetHeight();

			var myDayWidgetSizeSpec = new CrossSizeSpec(
				CrossDimensionSpec.CreateExact(_myDayWidgetRect.Width),
				CrossDimensionSpec.CreateExact(_myDayWidgetRect.Height));
			_myDayWidgetView?.Measure(myDayWidgetSizeSpec);
			double viewportHeight;
			if (SingleColumnMode)
			{
				// In single column mode the suggestions are stacked below MyDay, so their bottom
				// edge is the content bottom.
				viewportHeight = _suggestedRecordsWidgetRect.Top + _suggestedRecordsWidgetRect.Height;
			}
			else
			{
				viewportHeight = Math.Max(
					_myDayWidgetRect.Top + _myDayWidgetRect.Height,
					_suggestedRecordsWidgetRect.Top + _suggestedRecordsWidgetRect.Height);
			}

			// Never smaller than the visible height, so the container fills the viewport; Padding
			// is added below the lowest block.
			double desiredHeight = Math.Max(_visibleHeight, viewportHeight + Padding);

			return new CrossSize(totalWidth, desiredHeight);
		}

		public override void Layout(CrossRect rect)
		{
			if (_visibleHeight <= 0)
			{
				return;
			}
			_searchWidgetView?.Layout(_searchWidgetRect);
			_myDayWidgetView?.Layout(_myDayWidgetRect);
			_suggestedRecordsWidgetView?.Layout(_suggestedRecordsWidgetRect);
		}

		// Calculates the amount of columns.
		private int CalculateColumnCount(double totalWidth)
		{
			// SingleColumn
			if (totalWidth < 600 + Spacing + Padding * 2)
			{
				// The limits 600 and 900 fit two or three 300-wide columns, plus the spacings
				// between them and the padding on both sides; below the first limit everything
				// stacks.
				return 1;
			}

			// TwoColumns
			if (totalWidth < 900 + Spacing * 2 + Padding * 2)
			{
				return 2;
			}

			// TwoColumns
			if (!MyDayVisible)
			{
				// Wide enough for three columns, but without a visible MyDay only the two
				// suggestion columns are used.
				return 2;
			}

			// ThreeColumns
			return 3;
		}

		private void OnColumnCountChanged()
		{
			// Runs from the ColumnCount setter in the middle of Measure.
			UpdateBackgroundColor();
			UpdateSuggestedRecordsLayouter();
		}

		private double CalculateColumnWidth(double totalWidth)
		{
			if (SingleColumnMode)
			{
				return totalWidth - (Padding * 2);
			}

			// Example with Padding 20 and Spacing 10 at width 1200 and three columns: (1200 − 40 −
			// 20) / 3 = 380, which is under 450, so 380.
			return Math.Min(
				(totalWidth - (Padding * 2) - (Spacing * (ColumnCount - 1))) / ColumnCount,
				MAX_COLUMN_WIDTH);
		}

		private CrossRect CalculateSearchWidgetRect(
			double totalWidth,
			double contentWidth)
		{
			double width = SingleColumnMode ? totalWidth : contentWidth;

			return new CrossRect(0, 0, width, _visibleHeight);
		}

		private CrossRect CalculateMyDayWidgetRect(double columnWidth)
		{
			if (!MyDayVisible)
			{
				// The empty rect at the origin makes MyDayHasSize false, so the suggestions move
				// to the left padding.
				return new CrossRect(new CrossPoint(), CrossSize.Empty);
			}

			var origin = new CrossPoint(Padding, SEARCHFIELD_HEIGHT);
			var requestedHeightSize = ((IResizableWidgetViewModel)MyDayViewModel).RequestedSize;
			double myDayContentHeight = 0;
			// Only an Exact requested height is used; otherwise the height stays 0, which
			// AlignMyDayWidgetHeight may raise in multi-column mode.
			if (requestedHeightSize != null)
			{
				if (requestedHeightSize.Height.Mode == CrossDimensionRequestMode.Exact)
				{
					myDayContentHeight = requestedHeightSize.Height.Value;
				}
			}

			if (SingleColumnMode)
			{
				origin = origin.Offset(-MYDAY_INTERNAL_PADDING, -MYDAY_INTERNAL_PADDING);
				columnWidth += 2 * MYDAY_INTERNAL_PADDING;
			}
			var size = new CrossSize(columnWidth, myDayContentHeight);

			return new CrossRect(origin, size);
		}

		private CrossRect CalculateSuggestedRecordsWidgetRect(double columnWidth)
		{
			double suggestionsLeft;
			// In multi-column mode the suggestions sit one Spacing to the right of MyDay when
			// MyDay has width; otherwise they start at the left padding.
			if (SingleColumnMode || !MyDayHasSize)
			{
				suggestionsLeft = Padding;
			}
			else
			{
				suggestionsLeft = _myDayWidgetRect.Left + _myDayWidgetRect.Width + Spacing;
			}

			double suggestionsTop;
			// Only in single column mode with MyDay present do the suggestions go below it;
			// otherwise their top is aligned with MyDay's.
			if (SingleColumnMode && MyDayHasSize)
			{
				suggestionsTop = _myDayWidgetRect.Top + _myDayWidgetRect.Height + Spacing;
			}
			else
			{
				suggestionsTop = SEARCHFIELD_HEIGHT;
			}

			var origin = new CrossPoint(
				suggestionsLeft,
				suggestionsTop);

			// Example: two suggestion columns of 380 with Spacing 10 give 770. The zero height is
			// replaced in Measure by the child's measured height.
			double suggestionsWidth = SuggestedRecordsColumnCount * columnWidth
			                          + (SuggestedRecordsColumnCount - 1) * Spacing;

			var size = new CrossSize(suggestionsWidth, 0);

			return new CrossRect(origin, size);
		}

		private double CalculateContentWidth()
		{
			if (!MyDayHasSize)
			{
				// Content is the blocks plus padding on both sides, plus one Spacing between MyDay
				// and the suggestions when both are present.
				return _suggestedRecordsWidgetRect.Width + Padding * 2;
			}

			return _myDayWidgetRect.Width + _suggestedRecordsWidgetRect.Width + Padding * 2 + Spacing;
		}

		private void AlignMyDayWidgetHeight()
		{
			if (MyDayViewModel != null)
			{
				// In multi-column mode a MyDay with no height, including a hidden one, gets its
				// content hidden; single column mode never hides it.
				bool contentHidden = !SingleColumnMode && _myDayWidgetRect.Height <= 0;
				MyDayViewModel.ContentHidden = contentHidden;
			}
			if (SingleColumnMode)
			{
				return;
			}
			// Align the height of myDayWidget and suggestedRecordsWidget
			var availableHeight = Math.Max(_visibleHeight - SEARCHFIELD_HEIGHT - Padding, 0);
			if (_myDayWidgetRect.Height > availableHeight)
			{
				return;
			}
			var suggestedRecordsHeight = _suggestedRecordsWidgetRect.Height;
			if (_myDayWidgetRect.Height > suggestedRecordsHeight)
			{
				return;
			}

			// MyDay only grows here, up to the smaller of the suggestions' height and the room.
			// Example: visible 800, Padding 20, room 684. Suggestions at 500 and MyDay at 200 give
			// 500; suggestions at 900 give 684.
			var myDayHeight = Math.Min(suggestedRecordsHeight, availableHeight);
			_myDayWidgetRect = new CrossRect(_myDayWidgetRect.Origin,
				new CrossSize(_myDayWidgetRect.Width, myDayHeight));
		}

		private void CenterWidgets(
			double visibleWidth,
			double contentWidth)
		{
			// Center the widgets
			if (contentWidth >= visibleWidth)
			{
				return;
			}

			// Example: visible 1200, content 1000 gives a shift of 100 for all three rects.
			double offsetLeft = (visibleWidth - contentWidth) / 2;

			_searchWidgetRect = _searchWidgetRect.Offset(offsetLeft, 0);
			_myDayWidgetRect = _myDayWidgetRect.Offset(offsetLeft, 0);
			_suggestedRecordsWidgetRect = _suggestedRecordsWidgetRect.Offset(offsetLeft, 0);
		}

		private void UpdateSuggestedRecordsLayouter()
		{
			var suggestedRecordsLayouter = (_suggestedRecordsWidgetView?.ViewModel as ILayoutableContainerViewModel)?.Layouter
				as SuggestedRecordsLayouter;
			if (suggestedRecordsLayouter != null)
			{
				// In single column mode the suggestions grid uses one full-width column instead of
				// its own column calculation.
				suggestedRecordsLayouter.ForceSingleColumnMode = SingleColumnMode;
			}
		}

		private void RegisterToWidgetEvents()
		{
			RegisterToSearchChanges();
			RegisterToMyDayChanges();
			RegisterContentModifiers();

			_widgetEventsRegistered = true;
		}

		private void UnregisterFromWidgetEvents()
		{
			UnregisterFromSearchChanges();
			UnregisterFromMyDayChanges();
			UnregisterContentModifiers();

			_widgetEventsRegistered = false;
		}

		public Color BackgroundColor
		{
			get { return _backgroundColor ?? Colors.PicassoSearchBackgroundSingleColumn; }
			set
			{
				if (_backgroundColor.HasValue && _backgroundColor.Equals(value))
				{
					return;
				}
				_backgroundColor = value;
				OnPropertyChanged(nameof(BackgroundColor));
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
			// Detaches first, so calling this again does not leave an earlier listener attached.
			UnregisterFromSearchChanges();

			var smartSearchTableViewModel = _searchWidgetView?.ViewModel as SmartSearchTableViewModel;
			if (smartSearchTableViewModel == null)
			{
				return;
			}

			_searchTermListener = PropertyListener.Create(
				smartSearchTableViewModel,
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
			bool hasSearchTerm = !string.IsNullOrEmpty(searchTerm);

			// Hide the contents since we only can have a flag for checking whether the widget is visible or not
			SetWidgetVisibility(_myDayWidgetView, !hasSearchTerm);
			SetWidgetVisibility(_suggestedRecordsWidgetView, !hasSearchTerm);
			// The scroller is dropped while a search term is present, leaving the search widget at
			// the visible height.
			NeedsScroller = !hasSearchTerm;
		}

		private void SetWidgetVisibility(
			ICrossWidgetView widgetView,
			bool visible)
		{
			// Suggestions are hidden through ForceHidden. Other view models must implement
			// IViewModelWithVisibility, or nothing is changed.
			if (widgetView?.ViewModel is SuggestedRecordsViewModel suggestedRecordsViewModel)
			{
				suggestedRecordsViewModel.ForceHidden = !visible;
			}
			// Set visibility of ViewModel
			else if (widgetView?.ViewModel is IViewModelWithVisibility viewModel)
			{
				viewModel.Visibility = visible;
			}
		}

		private void RegisterContentModifiers()
		{
			if (!(MyDayViewModel?.Definition is IWebAppFrameDefinition))
			{
				// Myday isn't using a Webapp so we cannot register modifiers
				return;
			}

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
			// Remove the height for MyDay
			MyDayViewModel.FallbackHeight = CrossDimensionRequest.Unspecified;

			// The script is read from an embedded resource and registered as a user script; the
			// token is kept so it can be removed later.
			string htmlExtension = this.ReadResourceStream("Widget.Search.PicassoSearch", "MyDayAutoResizer.js").AsString();
			_autoResizerUserContentToken = MyDayViewModel.RegisterUserScript(htmlExtension);
		}

		private void UnregisterAutoResizer()
		{
			// Does nothing when there is no MyDay or nothing was registered, so unloading or
			// swapping children is harmless.
			if (MyDayViewModel == null || _autoResizerUserContentToken == null)
			{
				return;
			}

			MyDayViewModel.UnregisterUserContent(_autoResizerUserContentToken);
			_autoResizerUserContentToken = null;
		}

		private void RegisterStyles()
		{
			_styleUserContentToken = MyDayViewModel.RegisterUserContent(new MyDayStyleUserContent(
				_webAppPlatformStyleProvider));
		}

		private void UnregisterStyles()
		{
			if (MyDayViewModel == null || _styleUserContentToken == null)
			{
				return;
			}

			MyDayViewModel.UnregisterUserContent(_styleUserContentToken);
			_styleUserContentToken = null;
		}

		private void RegisterToMyDayChanges()
		{
			if (MyDayViewModel == null)
			{
				return;
			}

			// Only the URL is watched, because it decides UrlValid and with it whether MyDay is
			// visible.
			_myDayUrlListener = PropertyListener.Create(
				MyDayViewModel,
				viewModel => viewModel.Url,
				OnMyDayChanged);
		}

		private void UnregisterFromMyDayChanges()
		{
			_myDaySizeListener?.Dispose();
			_myDaySizeListener = null;
			_myDayUrlListener?.Dispose();
			_myDayUrlListener = null;
		}

		private void OnMyDayChanged()
		{
			// A URL change can flip MyDay's visibility and with it the column count and every
			// rect, so the whole layout is redone.
			TriggerLayout();
		}

		public override void OnUnload()
		{
			// Listeners and the content registered on MyDay are removed before the base unload
			// runs.
			UnregisterFromWidgetEvents();
			base.OnUnload();
		}
	}
}
