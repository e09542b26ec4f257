using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.DSL.ViewModel.Widget.Table;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
	/// <summary>
	///     Modifies existing form views to make them fit for use in offline scenarios.
	///     Adds command items for making records available offline
	/// </summary>
	[FormModifier]
	public class OfflineAvailableCommandsFormModifier : FormModifier
	{
		private readonly IWidgetViewModelFactory _widgetViewModelFactory;

		/// <summary>
		///     Initializes a new instance of the <see cref="OfflineAvailableCommandsFormModifier" /> class.
		/// </summary>
		public OfflineAvailableCommandsFormModifier(IWidgetViewModelFactory widgetViewModelFactory)
		{
			_widgetViewModelFactory = widgetViewModelFactory;
		}

		#region Implementation of IFormModifier

		/// <inheritdoc />
		public override void OnAfterFormCreated(IFormViewModel formViewModel)
		{
			// Applies to supported record forms in view mode, or to table forms whose context has
			// a primary view-content item.
			if (IsProperRecordForm(formViewModel) || IsProperViewForm(formViewModel))
			{
				AddFavoriteMarkerMenuItems(formViewModel);
			}
		}

		/// <summary>
		///     Checks if the passed <paramref name="formViewModel" /> behaves like a record form
		/// </summary>
		/// <param name="formViewModel"></param>
		/// <returns></returns>
		private static bool IsProperRecordForm(IFormViewModel formViewModel)
			=> formViewModel.IsSupportedRecordForm()
			   && formViewModel.Mode == FormState.View;

		/// <summary>
		///     Checks if the passed <paramref name="formViewModel" /> behaves like a view form
		/// </summary>
		/// <param name="formViewModel"></param>
		/// <returns></returns>
		private static bool IsProperViewForm(IFormViewModel formViewModel)
			=> !(formViewModel.Context is null)
			   && formViewModel.Context.TryGetPrimary<ViewContentMassDataContextItem>(out var viewContentDataItem)
			   && viewContentDataItem != null
			   && formViewModel.RootWidget is TableViewModel;

		/// <summary>
		///     Find the "actionMenu" in the form, and adds the offline toggle button if found
		/// </summary>
		/// <param name="formViewModel"></param>
		private void AddFavoriteMarkerMenuItems(IFormViewModel formViewModel)
		{
			// Headers of any other type get no offline command.
			if (formViewModel.Header is DefaultHeaderViewModel defaultHeader)
			{
				AddFavoriteMarkerMenuItemsToDefaultHeader(defaultHeader);
			}
			else if (formViewModel.Header is FormHeaderViewModel)
			{
				AddFavoriteMarkerMenuItemsToFormHeader(formViewModel);
			}
		}

		/// <summary>
		///     Add the toggle offline command to the menu
		/// </summary>
		/// <param name="header"></param>
		private void AddFavoriteMarkerMenuItemsToDefaultHeader(DefaultHeaderViewModel header)
		{
			var actionBar = header.ActionToolbar;
			// Without an action toolbar there is no menu to extend.
			if (actionBar == null)
			{
				return;
			}

			// A new list is built from the current actions, or from an empty set when they are
			// null, and the command is appended last; the whole list is then assigned back.
			var newMenuActions = new List<ActionProperty>(actionBar.MenuActions ?? Enumerable.Empty<ActionProperty>())
				{
					new CommandProperty("dorvalin.internal.toggle_offline")
				}
				;

			actionBar.MenuActions = newMenuActions;
		}

		/// <summary>
		///     Add the toggle offline command to the menu
		/// </summary>
		/// <param name="formViewModel"></param>
		private void AddFavoriteMarkerMenuItemsToFormHeader(IFormViewModel formViewModel)
		{
			var menuWidget = formViewModel.GetActionMenu();
			// Forms without an action menu are skipped rather than given a new menu.
			if (menuWidget == null)
			{
				return;
			}

			AddCommand(formViewModel, menuWidget, "dorvalin.internal.toggle_offline");
		}

		/// <summary>
		///     Adds a <see cref="CommandProperty" /> to the <paramref name="menu" />
		/// </summary>
		/// <param name="formViewModel"></param>
		/// <param name="menu"></param>
		/// <param name="commandId"></param>
		private void AddCommand(IFormViewModel formViewModel, ToolbarItemListViewModel menu, string commandId)
		{
			var definition = new ToolbarCommandButtonDefinition
				{
					Command = new CommandProperty(commandId)
				}
				;

			// The factory result is passed to the menu without a null check.
			var widgetViewModel = _widgetViewModelFactory.CreateWidgetViewModel(definition, formViewModel);
			menu.AddToolbarItem(widgetViewModel);
		}

		#endregion
	}
}
