/*
 * A toolbar menu button view model that holds child widgets and, when executed, either runs a
 * single command directly or shows a popup listing its visible command children. Children come
 * from SetChildren, which also makes this menu the parent of each toolbar child, or from
 * AddToolbarItem, which only appends. The menu's visibility is tied at construction to whether any
 * child is visible. Child visibility events are subscribed in ApplyContext and removed in
 * OnUnload, and context, reload and unload calls are passed on to every child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Util;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Widget.Command;
using DorvaLin.Core.Framework.Widget.Header;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
	public class ToolbarItemListViewModel : ToolbarExecutableItemViewModel<DSL.Model.Widget.Definition.Header.IToolbarItemListDefinition>, Framework.Widget.IAutoCreateChildrenWidgetViewModel, IToolbarMenu
	{
		private readonly IWindowManager _windowManager;
		private readonly IPopupViewModelFactory _popupViewModelFactory;
		private readonly IImageProviders _imageProviders;
		private readonly IConditionToken _visibilityConditionToken;

		private List<WidgetViewModel> _children = new List<WidgetViewModel>();
		/// <summary>
		/// Menus with these contribution point ids skip the popup when exactly one distinct visible
		/// command remains. Contains matches them with exact, case-sensitive string equality.
		/// </summary>
		private static readonly string[] AutoExecuteContributionPointIds = { "newMenu", "newLinkedMenu" };

		public string Caption
		{
			get { return Definition.Caption ?? string.Empty; }
		}

		public string Description
		{
			get { return string.Empty; }
		}

		public ButtonStyle Style
		{
			get { return Definition.Style; }
		}

		public bool Enabled
		{
			get { return true; }
		}

		public ICrossImage Icon { get; private set; }

		public string RightIcon
		{
			get { return "icon_arrow_right"; }
		}

		public string ContributionPointId
		{
			get { return Definition?.ContributionPointId; }
		}

		public bool IsDefault { get; set; }

		public bool IsIconVisible
		{
			get { return Style == ButtonStyle.ICON || Style == ButtonStyle.ICON_AND_CAPTION; }
		}

		public bool IsCaptionVisible
		{
			get { return Style == ButtonStyle.CAPTION || Style == ButtonStyle.ICON_AND_CAPTION; }
		}

		public override bool AllowRepeatedExecution
		{
			get { return false; }
		}

		protected override int RepeatedExecutionDelayMSecs
		{
			get { return 500; }
		}

		/// <summary>
		/// True when nested under another menu or when Initialize resolved no icon, so before
		/// Initialize runs it is always true.
		/// </summary>
		public bool AlwaysInOverflow
		{
			get { return ParentMenu != null || Icon == null; }
		}

		protected override string LocalAccessibilityId
		{
			get { return "ToolbarItemList_" + (ContributionPointId ?? "unknown"); }
		}

		public IReadOnlyList<WidgetViewModel> Children
		{
			get { return _children; }
		}

		public virtual bool IsPrimaryMenu
		{
			// Compared ignoring case, so "PrimaryMenu" matches; a null definition or id yields
			// false.
			get { return Definition?.ContributionPointId?.Equals("primaryMenu", StringComparison.OrdinalIgnoreCase) ?? false; }
		}

		public bool SortChildren { get; set; } = true;

		public IEnumerable<ICommandItem> Items => Children.OfType<ICommandItem>();

		public ToolbarItemListViewModel(ICrossDispatcher crossDispatcher, IWindowManager windowManager, IPopupViewModelFactory popupViewModelFactory, IDateTimeInfoProvider dateTimeInfoProvider, IImageProviders imageProviders)
				: base(crossDispatcher, dateTimeInfoProvider)
		{
			_windowManager = windowManager;
			_popupViewModelFactory = popupViewModelFactory;
			_imageProviders = imageProviders;
			// Makes this menu's visibility depend on HasVisibleItems; OnChildVisibilityChanged
			// re-evaluates the returned token.
			_visibilityConditionToken = VisibilityAggregator.AddConditionFunc(HasVisibleItems, false);
		}

		public override void Initialize()
		{
			base.Initialize();

			// A missing definition or icon leaves Icon null, which also forces AlwaysInOverflow to
			// true.
			var icon = Definition?.Icon?.GetValue(OwnerForm?.InAppId);
			Icon = icon != null ? _imageProviders.GetIconImage(icon, IconImageOptions.Default) : null;
		}

		public void SetChildren(IReadOnlyList<WidgetViewModel> childWidgetViewModels)
		{
			// ToList copies the caller's list, so AddToolbarItem later appends to this copy rather
			// than to the caller's list.
			_children = childWidgetViewModels.ToList();
			OnChildrenUpdated();
		}

		public override async Task ApplyContext(IContext context)
		{
			await base.ApplyContext(context);

			// The visibility aggregator values are assigned before the widget data is loaded (i.e. before the ApplyContext calls)
			// We add the event procressing after these load to avaid visiblity change evaluations before the values are made available to the UI.
			// This was causing problems in the UI resulting in partially visible widgets
			SubscribeToChildrenVisibility();

			// Children apply the context concurrently, only after the base call and the visibility
			// subscriptions have completed.
			await Task.WhenAll(_children.Select(c => c.ApplyContext(context)));
		}

		public void AddToolbarItem(WidgetViewModel widgetViewModel)
		{
			_children.Add(widgetViewModel);
		}

		private void OnChildrenUpdated()
		{
			if (_children == null)
			{
				return;
			}

			// Children that are not IToolbarItem stay in the list but get no parent menu.
			foreach (var item in _children.Where(item => item is IToolbarItem).Cast<IToolbarItem>())
			{
				item.SetParentMenu(this);
			}
		}

		protected override async Task Execute()
		{
			// Keeps only visible command items and removes duplicates using
			// ToolbarCommandItemComparer; the query runs once, at ToList.
			var items = _children.OfType<ICommandItem>()
					.Where(child => child.Visibility)
					.Distinct(ToolbarCommandItemComparer.Default);

			if (SortChildren)
			{
				// Sorts by caption in the current culture ignoring case, e.g. "beta", "Alpha"
				// becomes "Alpha", "beta".
				items = items.OrderBy(item => item.Caption, StringComparer.CurrentCultureIgnoreCase);
			}

			var validItems = items.ToList();

			// With "newMenu" and two items, or with zero items, this falls through to the popup,
			// which may then be empty.
			if (!string.IsNullOrEmpty(ContributionPointId)
					&& AutoExecuteContributionPointIds.Contains(ContributionPointId)
					&& validItems.Count == 1)
			{
				var commandItem = validItems[0];
				var command = commandItem.ExecuteCommand;

				// An async command is awaited. A plain ICommand runs synchronously with a null
				// parameter, and a command that is neither does nothing.
				if (command is IAsyncCommand asyncCommand)
				{
					await asyncCommand.ExecuteAsync(null);
					return;
				}

				if (command is ICommand commandInterface)
				{
					commandInterface.Execute(null);
				}
			}
			else
			{
				var commandListViewModel = CreateCommandList(validItems);
				var popup = CreatePopup(commandListViewModel);
				_windowManager.ShowPopup(popup);
			}
		}

		private CommandListViewModel CreateCommandList(IList<ICommandItem> commands)
		{
			return new CommandListViewModel(commands);
		}

		private PopupViewModel CreatePopup(CommandListViewModel commandListViewModel)
		{
			// The popup is titled with Caption and has only a close button.
			return _popupViewModelFactory.CreateFromWidget(commandListViewModel, null, Caption,
				new DialogPopupButton[] { new DialogPopupCloseButton() });
		}

		private bool HasVisibleItems()
		{
			var childrenWidgets = Children;
			if (childrenWidgets == null)
			{
				return false;
			}

			// Counts every child, not only command items, so an empty list gives false and the
			// menu hides.
			return childrenWidgets.Any(child => child.Visibility);
		}

		private void SubscribeToChildrenVisibility()
		{
			foreach (var child in _children)
			{
				child.VisibilityChanged += OnChildVisibilityChanged;
			}
		}

		private void UnsubscribeFromChildrenVisibility()
		{
			foreach (var child in _children)
			{
				child.VisibilityChanged -= OnChildVisibilityChanged;
			}
		}

		private void OnChildVisibilityChanged(object sender, VisibilityChangedArgs args)
		{
			_visibilityConditionToken.Reevaluate();
		}

		public override async Task ReloadAsync()
		{
			// Children reload one at a time, in list order, before the base reload.
			foreach (var child in _children)
			{
				await child.ReloadAsync();
			}

			await base.ReloadAsync();
		}

		public override void OnUnload()
		{
			// Handlers are detached before children unload, so their visibility changes during
			// unload no longer re-evaluate this menu.
			UnsubscribeFromChildrenVisibility();
			foreach (var child in _children)
			{
				child.OnUnload();
			}
			base.OnUnload();
		}
	}
}
