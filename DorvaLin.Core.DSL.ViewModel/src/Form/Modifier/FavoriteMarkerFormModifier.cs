/*
 * Adds the offline mark and unmark commands to a form's menu right after the form is created. A
 * form qualifies when it is a supported record form in read mode. A view form also qualifies when
 * its context has a ViewContentMassDataContextItem as primary item and its root widget is a
 * TableViewModel. For a default header, the commands are added to the action toolbar's menu
 * actions as command properties. For a form header, they are added to the action menu as new
 * toolbar button view models. Forms with any other header, or without a toolbar or menu, stay
 * unchanged.
 */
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
    /// FormModifier, that adds standard MarkOffline and UnmarkOffline commands to
    /// normal forms in the global menu and to default headers.
    /// </summary>
    [FormModifier]
    public class FavoriteMarkerFormModifier : FormModifier
    {
        /// <summary>
        /// The two IDs are always added as a pair, mark before unmark.
        /// </summary>
        private const string MarkOfflineCommandId = "dorvalin.internal.MarkOffline";

        private const string UnmarkOfflineCommandId = "dorvalin.internal.UnmarkOffline";

        private readonly IWidgetViewModelFactory _widgetViewModelFactory;

        public FavoriteMarkerFormModifier(IWidgetViewModelFactory widgetViewModelFactory)
        {
            _widgetViewModelFactory = widgetViewModelFactory;
        }

        public override void OnAfterFormCreated(IFormViewModel formViewModel)
        {
            // Each qualifying call appends both commands; existing menu entries are not checked.
            if (IsProperRecordForm(formViewModel) || IsProperViewForm(formViewModel))
            {
                AddFavoriteMarkerMenuItems(formViewModel);
            }
        }

        private static bool IsProperRecordForm(IFormViewModel formViewModel)
        {
            return formViewModel.IsSupportedRecordForm() &&
                   formViewModel.Mode == FormState.Read;
        }

        private static bool IsProperViewForm(IFormViewModel formViewModel)
        {
            ViewContentMassDataContextItem viewContentMassDataContextItem;
            // Each condition guards the next: a null context or a missing primary item ends the
            // check before the root widget is examined.
            return formViewModel.Context != null &&
                   formViewModel.Context.TryGetPrimary(out viewContentMassDataContextItem) &&
                   viewContentMassDataContextItem != null &&
                   formViewModel.RootWidget is TableViewModel;
        }

        private void AddFavoriteMarkerMenuItems(IFormViewModel formViewModel)
        {
            if (formViewModel.Header is DefaultHeaderViewModel defaultHeader)
            {
                AddFavoriteMarkerMenuItemsToDefaultHeader(defaultHeader);
            }
            else if (formViewModel.Header is FormHeaderViewModel)
            {
                AddFavoriteMarkerMenuItemsToFormHeader(formViewModel);
            }

        }

        private void AddFavoriteMarkerMenuItemsToDefaultHeader(DefaultHeaderViewModel header)
        {
            DefaultHeaderToolbarViewModel toolbarViewModel = header.ActionToolbar;

            if (toolbarViewModel == null)
            {
                return;
            }

            // A new list is built from the current actions, with null treated as empty, and
            // assigned back. The toolbar therefore receives the change through its MenuActions
            // setter instead of having an existing sequence altered in place.
            List<ActionProperty> menuActions = new List<ActionProperty>(toolbarViewModel.MenuActions ?? Enumerable.Empty<ActionProperty>());

            menuActions.Add(new CommandProperty(MarkOfflineCommandId));
            menuActions.Add(new CommandProperty(UnmarkOfflineCommandId));

            toolbarViewModel.MenuActions = menuActions;
        }

        private void AddFavoriteMarkerMenuItemsToFormHeader(IFormViewModel formViewModel)
        {
            ToolbarItemListViewModel menu = formViewModel.GetActionMenu();
            if (menu == null)
            {
                return;
            }

            AddCommand(formViewModel, menu, MarkOfflineCommandId);
            AddCommand(formViewModel, menu, UnmarkOfflineCommandId);
        }

        private void AddCommand(IFormViewModel formViewModel, ToolbarItemListViewModel menu, string commandId)
        {
            ToolbarCommandButtonDefinition menuDefinition = new ToolbarCommandButtonDefinition { Command = new CommandProperty(commandId) };
            // The button definition becomes a widget view model bound to this form and its context
            // before it is added to the menu.
            WidgetViewModel newItemMenu = _widgetViewModelFactory.CreateWidgetViewModel(menuDefinition, formViewModel, formViewModel.Context, null);

            menu.AddToolbarItem(newItemMenu);
        }
    }
}
