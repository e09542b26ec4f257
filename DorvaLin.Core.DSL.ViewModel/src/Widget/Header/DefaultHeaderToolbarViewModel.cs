/*
 * Builds the view models for a form header toolbar from three lists of action properties: menu,
 * favorite and default actions. Initialize stores the lists. Populate then turns action references
 * into command or group properties through the command repository, builds an overflow menu whose
 * items are ordered favorites first, copies favorites out of that menu as fresh clones, builds the
 * default items, and lets the subclass assemble the content whose widgets become children. Groups
 * get their children by matching each action's parent contribution point id against the group's
 * own contribution point id. OverflowItems later flattens default, favorite and remaining menu
 * items into one list of distinct, visible command items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command;
using DorvaLin.Core.DSL.ViewModel.Resource;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Header;
using DorvaLin.Core.Framework.Widget.View;
using VelreRa.Util;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
	/// <summary>
	/// Subclasses supply the menu icon id, the menu's contribution point id and CreateContent; the
	/// attribute asks that every subclass use the view associated with this base class.
	/// </summary>
	[UseAssociatedViewForAllSubclassesOf(typeof(DefaultHeaderToolbarViewModel))]
	public abstract class DefaultHeaderToolbarViewModel : ContainerViewModel<IToolbarDefinition>, IFormHeaderItem
	{
		private readonly ICommandDefinitionRepository _commandDefinitionRepository;
		private readonly IWindowManager _windowManager;
		private readonly IPopupViewModelFactory _popupViewModelFactory;
		private readonly ICrossDispatcher _crossDispatcher;
		private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
		private readonly IWidgetViewModelFactory _widgetViewModelFactory;
		private readonly IImageProviders _imageProviders;

		private IFormViewModel _ownerForm;
		/// <summary>
		/// Keyed by command id; a command whose id is a key is built by its factory instead of as a
		/// standard command button.
		/// </summary>
		private readonly IDictionary<string, Func<string, WidgetViewModel>> _specialItemFactories;
		private DefaultHeaderToolbarContent _content;
		/// <summary>
		/// Rebuilt on each Populate; MenuItems holds only the top-level entries of the overflow
		/// menu, and nested items are reached through each group's children.
		/// </summary>
		protected List<WidgetViewModel> MenuItems { get; } = new List<WidgetViewModel>();
		protected List<WidgetViewModel> FavoriteItems { get; } = new List<WidgetViewModel>();
		protected List<WidgetViewModel> DefaultItems { get; } = new List<WidgetViewModel>();

		protected abstract string MenuIconId { get; }
		protected abstract string MenuContributionPointId { get; }

		protected ToolbarItemListViewModel Menu { get; private set; }
		public IEnumerable<ActionProperty> MenuActions { get; set; }
		public IEnumerable<ActionProperty> FavoriteActions { get; set; }
		public IEnumerable<ActionProperty> DefaultActions { get; set; }

		/// <summary>
		/// A NONE alignment in the definition falls back to RIGHT (as in ToolbarViewModel).
		/// </summary>
		public Alignment Alignment { get { return Definition.Alignment != Alignment.NONE ? Definition.Alignment : Alignment.RIGHT; } }

		/// <summary>
		/// Ids of the favorites, set by PopulateFavoriteActions and read by IsFavoriteItem, so
		/// OverflowItems relies on Populate having run first.
		/// </summary>
		private HashSet<string> _favoriteIds;

		public IDefaultHeaderToolbarContent Content { get { return _content; } }

		protected DefaultHeaderToolbarViewModel(IDictionary<string, Func<string, WidgetViewModel>> specialItemFactories, ICommandDefinitionRepository commandDefinitionRepository, IWindowManager windowManager, IPopupViewModelFactory popupViewModelFactory, ICrossDispatcher crossDispatcher, IDateTimeInfoProvider dateTimeInfoProvider, IWidgetViewModelFactory widgetViewModelFactory, IImageProviders imageProviders)
		{
			_specialItemFactories = specialItemFactories;
			_commandDefinitionRepository = commandDefinitionRepository;
			_windowManager = windowManager;
			_popupViewModelFactory = popupViewModelFactory;
			_crossDispatcher = crossDispatcher;
			_dateTimeInfoProvider = dateTimeInfoProvider;
			_widgetViewModelFactory = widgetViewModelFactory;
			_imageProviders = imageProviders;
		}

		/// <summary>
		/// Call this before Populate; a null action list becomes an empty sequence, so the later
		/// steps never see null.
		/// </summary>
		public void Initialize(ToolbarDefinition toolbarDefinition, IFormViewModel ownerForm, IEnumerable<ActionProperty> menuActions, IEnumerable<ActionProperty> favoriteActions, IEnumerable<ActionProperty> defaultActions)
		{
			base.Initialize(toolbarDefinition, ownerForm);

			_ownerForm = ownerForm;
			MenuActions = menuActions ?? Enumerable.Empty<ActionProperty>();
			FavoriteActions = favoriteActions ?? Enumerable.Empty<ActionProperty>();
			DefaultActions = defaultActions ?? Enumerable.Empty<ActionProperty>();
		}

		/// <summary>
		/// Order matters here. Favorites are resolved first because the menu comparer ranks by
		/// them, and PopulateFavoriteActions must follow PopulateMenuActions because it clones
		/// favorites out of MenuItems by id. CreateContent runs only after all three item lists are
		/// filled.
		/// </summary>
		public DefaultHeaderToolbarContent Populate()
		{
			var favorites = ResolveActions(ResolveFavorites(FavoriteActions, MenuActions));
			PopulateMenuActions(ResolveActions(MenuActions), favorites);
			PopulateFavoriteActions(favorites);
			PopulateDefaultActions(ResolveActions(DefaultActions) ?? new ActionProperty[0]);
			_content = CreateContent();

			foreach (var item in _content.Items)
				AddChild(item.Widget, -1);

			return _content;
		}

		protected abstract DefaultHeaderToolbarContent CreateContent();

		/// <summary>
		/// Hook for subclasses to derive the favorites, for example from the menu actions; the base
		/// version returns the favorites unchanged.
		/// </summary>
		protected virtual IEnumerable<ActionProperty> ResolveFavorites(IEnumerable<ActionProperty> favoriteActions, IEnumerable<ActionProperty> menuActions)
		{
			return favoriteActions;
		}

		private ActionProperty[] ResolveActions(IEnumerable<ActionProperty> actions)
		{
			// ResolveAction returns null for an unresolvable reference, and this step drops it, so
			// the result holds only usable properties; a null input yields an empty array.
			return actions?.Select(ResolveAction).Where(action => action != null).ToArray() ?? new ActionProperty[0];
		}

		private ActionProperty ResolveAction(ActionProperty action)
		{
			if (action is ActionReferenceProperty)
				return ResolveActionReference((ActionReferenceProperty)action);

			return action;
		}

		/// <summary>
		/// A reference becomes a GroupProperty carrying the contribution point id from its command
		/// definition when that definition is a group, otherwise a CommandProperty; an id the
		/// repository does not know gives null instead of an exception.
		/// </summary>
		private ActionProperty ResolveActionReference(ActionReferenceProperty actionReference)
		{
			var id = actionReference.Id;

			try
			{
				var commandInfo = _commandDefinitionRepository.GetCommandDefinition(id);

				if (commandInfo.IsGroup)
					return new GroupProperty(id, commandInfo.ContributionPointId);

				return new CommandProperty(id);
			}
			catch (DefinitionNotFoundException)
			{
				return null;
			}
		}

		private void PopulateMenuActions(ActionProperty[] menuActions, ActionProperty[] favoriteActions)
		{
			// Menu actions without a parent contribution point are placed at the menu's top level,
			// so CreateItems finds them when it matches against the menu's id.
			ApplyMissingParentContributionIds(menuActions);

			Menu = CreateOverflowMenu();
			var menuComparer = new MenuComparer(favoriteActions);
			// CreateItems is lazy, so the view models are built and sorted only when AddRange
			// enumerates this sequence below.
			var sortedMenuItems = CreateItems(Menu.ContributionPointId, menuActions).OrderBy(item => item, menuComparer);

			MenuItems.Clear();
			MenuItems.AddRange(sortedMenuItems);
			Menu.SetChildren(MenuItems);
		}

		private void ApplyMissingParentContributionIds(ActionProperty[] menuActions)
		{
			foreach (var menuAction in menuActions)
			{
				if (menuAction is HeaderActionProperty && string.IsNullOrEmpty(((HeaderActionProperty)menuAction).ParentContributionPointId))
					((HeaderActionProperty)menuAction).ParentContributionPointId = MenuContributionPointId;
			}
		}

		private void PopulateDefaultActions(ActionProperty[] defaultActions)
		{
			DefaultItems.Clear();
			// Passing null as the contribution point id keeps only default actions whose parent id
			// is null; an empty parent id does not match, since no defaulting is applied to these
			// actions.
			DefaultItems.AddRange(CreateItems(null, defaultActions, isDefault: true));
		}

		/// <summary>
		/// Walks the whole action array at each level and keeps only the actions whose parent id
		/// equals the given contribution point id; a group then recurses with its own contribution
		/// point id to collect its children. For example, given a group with contribution point "g"
		/// and a command whose parent is "g", the command appears only under that group, not at the
		/// top level.
		/// </summary>
		private IEnumerable<WidgetViewModel> CreateItems(string contributionPointId, ActionProperty[] actions, bool isDefault = false)
		{
			foreach (var action in actions)
			{
				WidgetViewModel viewModel = null;

				var headerAction = action as HeaderActionProperty;
				if (headerAction == null || headerAction.ParentContributionPointId != contributionPointId)
					continue;

				var commandProperty = headerAction as CommandProperty;
				if (commandProperty != null)
				{
					viewModel = CreateCommandItem(commandProperty);
				}
				else
				{
					var groupProperty = headerAction as GroupProperty;
					if (groupProperty != null)
					{
						var groupViewModel = CreateGroupItem(groupProperty, isDefault);
						// A group whose definition cannot be found is skipped together with all of
						// its children.
						if (groupViewModel == null)
							continue;
						groupViewModel.SetChildren(CreateItems(groupViewModel.ContributionPointId, actions, isDefault).ToList());
						viewModel = groupViewModel;
					}
				}

				if (viewModel == null)
					continue;
				yield return viewModel;
			}
		}

		private WidgetViewModel CreateCommandItem(CommandProperty commandProperty)
		{
			// A special id bypasses the widget factory and returns whatever its registered factory
			// builds for that id.
			if (IsSpecialToolbarItem(commandProperty.Id))
				return CreateSpecialToolbarItem(commandProperty.Id);

			var buttonDefinition = new ToolbarCommandButtonDefinition
			{
				Command = commandProperty
			};

			return _widgetViewModelFactory.CreateWidgetViewModel(buttonDefinition, OwnerForm, null, null, null);
		}
		/// <summary>
		/// Looks up the group's definition again to take its label, icon and style; a missing
		/// definition gives null.
		/// </summary>
		private ToolbarItemListViewModel CreateGroupItem(GroupProperty groupProperty, bool isDefault)
		{
			CommandDefinition commandInfo;

			try
			{
				commandInfo = _commandDefinitionRepository.GetCommandDefinition(groupProperty.Id);
			}
			catch (DefinitionNotFoundException)
			{
				return null;
			}

			var toolbarItemListDefinition = new ToolbarItemListDefinition
			{
				Caption = commandInfo.Label,
				Icon = new CommandIconProperty(commandInfo.Icon),
				Style = commandInfo.Style.ToButtonStyle(),
				ContributionPointId = groupProperty.ContributionPointId,
			};

			return CreateGroupItem(toolbarItemListDefinition, isDefault);
		}

		private ToolbarItemListViewModel CreateGroupItem(IBaseWidgetDefinition toolbarItemListDefinition, bool isDefault)
		{
			var viewModel = new ToolbarItemListViewModel(_crossDispatcher, _windowManager, _popupViewModelFactory, _dateTimeInfoProvider, _imageProviders);
			viewModel.Initialize(toolbarItemListDefinition, _ownerForm);
			viewModel.IsDefault = isDefault;

			return viewModel;
		}

		private ToolbarItemListViewModel CreateOverflowMenu()
		{
			var toolbarItemListDefinition = new ToolbarItemListDefinition
			{
				Icon = new CommandIconProperty(CrossCraftyCommandIcons.GetMobileInternalIcon(MenuIconId)),
				Style = ButtonStyle.ICON,
				ContributionPointId = MenuContributionPointId,
			};

			// SortChildren is turned off because the children arrive already ordered by
			// MenuComparer.
			var toolbarItemListViewModel = new ToolbarItemListViewModel(_crossDispatcher, _windowManager, _popupViewModelFactory, _dateTimeInfoProvider, _imageProviders)
			{
				SortChildren = false
			};

			toolbarItemListViewModel.Initialize(toolbarItemListDefinition, _ownerForm);

			return toolbarItemListViewModel;
		}

		/// <summary>
		/// Favorites are looked up only among the top-level MenuItems. A favorite nested inside a
		/// group, or one absent from the menu, finds no item; CloneItem then gets null and returns
		/// null, and the where clause drops it. The listed order of favorites is kept.
		/// </summary>
		public void PopulateFavoriteActions(ActionProperty[] favoriteActions)
		{
			var favoriteIds = favoriteActions
				.OfType<HeaderActionProperty>()
				.Select(GetIdFromProperty)
				.Where(id => !string.IsNullOrEmpty(id))
				.ToArray();

			_favoriteIds = new HashSet<string>(favoriteIds);

			var widgets = from id in favoriteIds
										select FindItemById(MenuItems, id) into item
										select CloneItem(item) into clonedItem
										where clonedItem != null
										select clonedItem;

			FavoriteItems.Clear();
			FavoriteItems.AddRange(widgets);
		}

		private bool IsFavoriteItem(WidgetViewModel widgetViewModel)
		{
			string id = GetIdFromItem(widgetViewModel);
			if (string.IsNullOrEmpty(id))
				return false;

			return _favoriteIds.Contains(id);
		}

		/// <summary>
		/// A group is identified by its contribution point id rather than its own id, matching
		/// GetIdFromItem, which reads ContributionPointId from item lists.
		/// </summary>
		protected static string GetIdFromProperty(ActionProperty property)
		{
			if (property is GroupProperty)
				return ((GroupProperty)property).ContributionPointId;

			if (property is CommandProperty)
				return ((CommandProperty)property).Id;

			if (property is IntentProperty)
				return ((IntentProperty)property).Id;

			return null;
		}

		private static string GetIdFromItem(WidgetViewModel widgetViewModel)
		{
			var commandItem = widgetViewModel as ToolbarCommandButtonViewModel;
			if (commandItem != null)
				return commandItem.CommandId;

			var itemList = widgetViewModel as ToolbarItemListViewModel;
			if (itemList != null)
				return itemList.ContributionPointId;

			return null;
		}

		private WidgetViewModel FindItemById(IEnumerable<WidgetViewModel> widgetViewModels, string id)
		{
			return widgetViewModels.FirstOrDefault(viewModel => GetIdFromItem(viewModel) == id);
		}

		/// <summary>
		/// Builds a new view model rather than sharing the original, so the same command can sit
		/// both in the menu and among the favorites; lists are cloned together with all their
		/// children. An item of any other type yields null.
		/// </summary>
		private WidgetViewModel CloneItem(WidgetViewModel originalViewModel)
		{
			var buttonItem = originalViewModel as ToolbarCommandButtonViewModel;
			if (buttonItem != null)
				return CreateCommandItem(buttonItem.ButtonDefinition.Command);

			var listItem = originalViewModel as ToolbarItemListViewModel;
			if (listItem != null)
			{
				var clonedList = CreateGroupItem(originalViewModel.BaseDefinition, listItem.IsDefault);
				var clonedChildren = listItem
					.Children
					.Select(CloneItem)
					.Where(child => child != null)
					.ToList();
				clonedList.SetChildren(clonedChildren);
				return clonedList;
			}

			return null;
		}

		/// <summary>
		/// Only top-level menu items are searched; with no match the result is null.
		/// </summary>
		protected WidgetViewModel FindMenuItemForToolbarFavorite(WidgetViewModel toolbarFavoriteWidgetViewModel)
		{
			var id = GetIdFromItem(toolbarFavoriteWidgetViewModel);
			return MenuItems.FirstOrDefault(menuItem => GetIdFromItem(menuItem) == id);
		}

		public IEnumerable<ICommandItem> OverflowItems
		{
			get { return GetOverflowItems(); }
		}

		/// <summary>
		/// Each read builds fresh clones of the favorites and forces them visible before
		/// flattening; menu items already shown as favorites are left out. Because Distinct keeps
		/// the first occurrence, an item the comparer counts as equal to an earlier one is dropped,
		/// so default items win over favorites and favorites win over the menu.
		/// </summary>
		private IEnumerable<ICommandItem> GetOverflowItems()
		{
			var commandItems = new List<ICommandItem>();

			commandItems.AddRange(DefaultItems.SelectMany(item => item.ResolveCommandItems()));

			var favoriteItems = (from item in FavoriteItems
													 select CloneItem(item) into item
													 where item != null
													 select item).ToArray();
			foreach (var favoriteItem in favoriteItems)
				favoriteItem.Visibility = true;
			commandItems.AddRange(favoriteItems.SelectMany(item => item.ResolveCommandItems()));

			commandItems.AddRange(MenuItems.Where(item => !IsFavoriteItem(item)).SelectMany(item => item.ResolveCommandItems()));

			// A hidden item (its command cannot execute here) is left out, as in a group's menu.
			return commandItems.Where(item => item.Visibility).Distinct(ToolbarCommandItemComparer.Default);
		}

		private bool IsSpecialToolbarItem(string id)
		{
			return _specialItemFactories.ContainsKey(id);
		}

		private WidgetViewModel CreateSpecialToolbarItem(string id)
		{
			Func<string, WidgetViewModel> factory;
			if (!_specialItemFactories.TryGetValue(id, out factory))
				return null;

			return factory(id);
		}

		/// <summary>
		/// Orders menu items by their 1-based position in the favorite list and puts all
		/// non-favorites after them, ordered by caption ignoring case in the current culture. With
		/// favorites [B, A] and menu items A, B, C, D, the result is B (1), A (2), then C and D by
		/// caption.
		/// </summary>
		private class MenuComparer : IComparer<WidgetViewModel>
		{
			private static int _noFavoritePosition = int.MaxValue;

			private readonly IDictionary<string, int> _favoritePositions = new Dictionary<string, int>();

			public MenuComparer(ActionProperty[] favoriteActions)
			{
				for (var index = 0; index < favoriteActions.Length; index++)
				{
					// If an id appears twice in the favorites, the later position overwrites the
					// earlier one.
					var id = GetIdFromProperty(favoriteActions[index]);
					if (id != null)
						_favoritePositions[id] = index + 1;
				}
			}

			public int Compare(WidgetViewModel left, WidgetViewModel right)
			{
				int leftPosition = GetFavoritePosition(left);
				int rightPosition = GetFavoritePosition(right);

				// Positions are at least 1, so the subtraction cannot overflow; a favorite minus a
				// non-favorite gives a negative number, which places the favorite first.
				var favoriteCompare = leftPosition - rightPosition;
				if (favoriteCompare != 0)
					return favoriteCompare;

				// An item that is not an ICommandItem or has no caption compares as an empty
				// string, which sorts before any non-empty caption.
				var leftCaption = (left as ICommandItem)?.Caption ?? string.Empty;
				var rightCaption = (right as ICommandItem)?.Caption ?? string.Empty;

				var captionCompare = string.Compare(leftCaption, rightCaption, StringComparison.CurrentCultureIgnoreCase);

				return captionCompare;
			}

			private int GetFavoritePosition(WidgetViewModel widgetViewModel)
			{
				int position;

				var id = GetIdFromItem(widgetViewModel);
				if (id != null && _favoritePositions.TryGetValue(id, out position))
					return position;

				return _noFavoritePosition;
			}
		}
	}
}
