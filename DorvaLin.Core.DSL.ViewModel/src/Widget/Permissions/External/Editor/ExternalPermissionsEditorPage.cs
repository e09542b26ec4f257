/*
 * Builds a permissions editor page from a header, an optional tab selector and one container per
 * tab, and shows only the selected tab's container. The constructor always adds an email tab and
 * adds an internal tab only when displayInternalOwners is true, so the selector appears only then.
 * CreateContent is a lazy iterator: it records tab containers in _tabContainerControls as the
 * caller enumerates them, and it picks the first visible tab only after enumeration finishes.
 * OnUnload detaches the selector handler and unloads and drops every tab. A nested layouter puts a
 * search box and a message above the other children, with 16-unit margins.
 */
using VelreRa.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Panel;
using DorvaLin.Core.Framework.Common.Controls.Standard;
using DorvaLin.Core.Framework.Common.Controls.Text;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.Container.Layouter;
using LorleRix.Backend;
using LorleRix.Backend.Services.Querying.SqlBuilder;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Editor.Tabs;
using Color = DorvaLin.Core.Base.Resource.Color;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Editor
{
	public partial class ExternalPermissionsEditorPage : CrossPage, ICrossPageWithControlContent
	{
		private readonly ICrossControlFactory _crossControlFactory;
		private readonly string _title;
		private readonly ExternalPermissionsEditorData _editorData;
		private readonly List<IExternalPermissionEditorTab> _tabs = new List<IExternalPermissionEditorTab>();
		private readonly List<ICrossLayoutableContainerControl> _tabContainerControls = new List<ICrossLayoutableContainerControl>();

		/// <summary>
		/// -1 means no tab has been shown yet, so the first UpdateTabContent call with index 0 is
		/// not skipped as a repeat.
		/// </summary>
		private int _currentTabIndex = -1;
		private ICrossTabSelectorControl _tabSelectorControl;

		public override Color? BackgroundColor => Colors.FormRecordBackground;

		public ExternalPermissionsEditorPage(ICrossControlFactory crossControlFactory, IBackend backend,
			ISqlQueryBuilderFactory sqlQueryBuilderFactory, IDelayedExecutorFactory delayedExecutorFactory,
			IMainThreadDispatcher mainThreadDispatcher, string title, bool displayInternalOwners,
			ExternalPermissionsEditorData editorData)
		{
			_crossControlFactory = crossControlFactory;
			_title = title;
			_editorData = editorData;
			_tabs.Add(new ExternalPermissionsEditorEmailTab(crossControlFactory, delayedExecutorFactory, sqlQueryBuilderFactory,
				backend, mainThreadDispatcher, editorData, ProgressTracker));
			if (displayInternalOwners)
			{
				_tabs.Add(new ExternalPermissionsEditorInternalTab(crossControlFactory, _editorData));
			}
		}

		public IEnumerable<CrossPageElement> CreateContent()
		{
			yield return new CrossPageElement(CreateHeader(), CrossPageElementSizing.Wrap);

			// The spacer and selector are added only when there are at least two tabs; with one
			// tab, _tabSelectorControl stays null.
			if (_tabs.Count > 1)
			{
				yield return new CrossPageElement(CreateSpacer(16), CrossPageElementSizing.Wrap);
				yield return new CrossPageElement(CreateTabSelector(), CrossPageElementSizing.Wrap);
			}

			foreach (var tabContainer in CreateTabContainers())
			{
				_tabContainerControls.Add(tabContainer);
				yield return new CrossPageElement(tabContainer, CrossPageElementSizing.Fill);
			}

			// This runs only if the caller enumerates the whole sequence, after every container
			// has been added to _tabContainerControls.
			UpdateTabContent();
		}

		private ICrossSpacerControl CreateSpacer(int height)
		{
			var spacerControl = _crossControlFactory.CreateSpacer();
			spacerControl.Height = height;
			return spacerControl;
		}

		private ICrossTabSelectorControl CreateTabSelector()
		{
			_tabSelectorControl = _crossControlFactory.CreateTabSelector();
			foreach (var tab in _tabs)
				_tabSelectorControl.AddTab(tab.Title);
			
			_tabSelectorControl.SelectedTabChanged += OnSelectedTabChanged;
			return _tabSelectorControl;
		}

		/// <summary>
		/// Lazy: each tab's CreateControls runs only when its container is requested, so controls
		/// are created in the same order as the tabs.
		/// </summary>
		private IEnumerable<ICrossLayoutableContainerControl> CreateTabContainers()
		{
			foreach (var tab in _tabs)
			{
				var children = tab.CreateControls();
				yield return CreateContainer(children);
			}
		}

		private ICrossLayoutableContainerControl CreateContainer(IEnumerable<ICrossControl> children)
		{
			var layoutableContainerControl = _crossControlFactory.CreateLayoutableContainer();
			layoutableContainerControl.Layouter = new ExternalPermissionEditorLayouter();
			layoutableContainerControl.BackgroundColor = Colors.FormBackground;
			// ToArray materializes the children once, so a lazy sequence from a tab is not
			// enumerated again.
			layoutableContainerControl.Children = children.ToArray();
			return layoutableContainerControl;
		}

		private void OnSelectedTabChanged(object sender, EventArgs eventArgs)
		{
			UpdateTabContent();
		}

		private void UpdateTabContent()
		{
			// With no selector (a single tab), the index falls back to 0.
			var index = _tabSelectorControl?.SelectedTab ?? 0;

			// Repeated selections and out-of-range indexes return without changing visibility, for
			// example when the containers have not been created yet.
			if (index == _currentTabIndex || index < 0 || index >= _tabContainerControls.Count)
				return;

			_currentTabIndex = index;

			// Example: with index 1 and two containers, container 0 is hidden and container 1 is
			// shown.
			for (int i = 0; i < _tabContainerControls.Count; i++)
			{
				_tabContainerControls[i].Visible = index == i;
			}
		}

		private void ApplyChanges()
		{
			// The page closes only when Commit returns true; otherwise it stays open.
			if (_editorData.Commit())
			{
				RequestClose();
			}
		}

		public override void OnUnload()
		{
			// The handler is removed before the reference is cleared, so the selector no longer
			// calls back into this page.
			if (_tabSelectorControl != null)
			{
				_tabSelectorControl.SelectedTabChanged -= OnSelectedTabChanged;
				_tabSelectorControl = null;
			}

			foreach (var tab in _tabs)
			{
				tab.Unload();
			}
			_tabs.Clear();
			_tabContainerControls.Clear();

			base.OnUnload();
		}

		private class ExternalPermissionEditorLayouter : LayouterBase
		{
			private const double SPACE = 16.0;

			public override CrossSize Measure(CrossSizeSpec sizeSpec, CrossSize visibleSize)
			{
				// If either dimension is unspecified, no child is measured and the result is an
				// empty size.
				if (sizeSpec.WidthSpec.Unspecified || sizeSpec.HeightSpec.Unspecified)
					return CrossSize.Empty;

				// height adds up the vertical space taken above the remaining children. Example: a
				// 40-high search box gives 16 + 16 + 40 = 72, so those children get childHeight -
				// 72.
				double height = SPACE;

				double width = sizeSpec.WidthSpec.Dimension;

				double childHeight = sizeSpec.HeightSpec.Dimension;

				// The search box is looked up among visible children only, while the message
				// lookup below uses all children.
				var searchBox = GetVisibleChildren().FirstOrDefault(childView => childView.PlatformViewIs<ICrossSearchBoxControl>());
				if (searchBox != null)
				{
					// Width is inset by 16 on each side and clamped at 0; the height is left
					// unspecified so the box chooses its own height.
					var searchBoxSize = searchBox.Measure(new CrossSizeSpec(CrossDimensionSpec.CreateExact(Math.Max(0, width - SPACE * 2)), CrossDimensionSpec.CreateUnspecified()));
					if (searchBoxSize.Height > 0)
					{
						height += SPACE + searchBoxSize.Height;
					}
				}

				var message = Children.FirstOrDefault(childView => childView.PlatformViewIs<ICrossMessageControl>());
				message?.Measure(new CrossSizeSpec(CrossDimensionSpec.CreateExact(Math.Max(0, width - SPACE * 2)), CrossDimensionSpec.CreateUnspecified()));

				foreach (var childView in Children.Where(childView => !childView.PlatformViewIs<ICrossSearchBoxControl>() && !childView.PlatformViewIs<ICrossMessageControl>()))
				{
					// The remaining children get the full width and the leftover height, clamped
					// at 0.
					childView.Measure(new CrossSizeSpec(CrossDimensionSpec.CreateExact(width), CrossDimensionSpec.CreateExact(Math.Max(0, childHeight - height))));
				}

				// The layouter always claims the full given size, whatever the children measured.
				return new CrossSize(width, childHeight);
			}

			public override void Layout(CrossRect rect)
			{
				double y = SPACE;

				var searchBox = GetVisibleChildren().FirstOrDefault(childView => childView.PlatformViewIs<ICrossSearchBoxControl>());
				if (searchBox != null)
				{
					// The layout uses the sizes stored during Measure, so Measure must run before
					// Layout.
					searchBox.Layout(new CrossRect(SPACE, y, rect.Width - SPACE * 2, searchBox.Size.Height));
					y += searchBox.Size.Height + SPACE;
				}

				var message = Children.FirstOrDefault(childView => childView.PlatformViewIs<ICrossMessageControl>());
				message?.Layout(new CrossRect(SPACE, y, rect.Width - SPACE * 2, message.Size.Height));

				foreach (var childView in Children.Where(childView => !childView.PlatformViewIs<ICrossSearchBoxControl>() && !childView.PlatformViewIs<ICrossMessageControl>()))
				{
					// The remaining children start at x = 0 at the current y and stretch to the
					// bottom of the rect, using their measured width.
					childView.Layout(new CrossRect(0, y, childView.Size.Width, rect.Height - y));
				}
			}
		}
	}
}
