/*
 * When a form's root widget is a table and its header is a DefaultHeaderViewModel, appends the
 * switch-table-display-mode command to the view toolbar's menu actions.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.DSL.ViewModel.Widget.Table;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
    [FormModifier]
    public class TableDisplayModeFormModifier : FormModifier
    {
        public override void OnAfterFormCreated(IFormViewModel formViewModel)
        {
            if (formViewModel.RootWidget is TableViewModel &&
                formViewModel.Header is DefaultHeaderViewModel header)
            {
                AddSwitchTableModeMenuItemToDefaultHeader(header);
            }
        }

        private void AddSwitchTableModeMenuItemToDefaultHeader(DefaultHeaderViewModel header)
        {
            // Without a view toolbar nothing is added.
            var viewToolbar = header.ViewToolbar;
            if (viewToolbar == null)
            {
                return;
            }
            // Despite the variable name, this holds the menu actions. A null list is treated as
            // empty, existing entries keep their order, and the new command goes last.
            var defaultActions = viewToolbar.MenuActions ?? Enumerable.Empty<Model.Widget.Property.ActionProperty>();
            viewToolbar.MenuActions = new List<Model.Widget.Property.ActionProperty>(defaultActions)
            {
                new Model.Widget.Property.CommandProperty("dorvalin.internal.SwitchTableDisplayMode"),
            };
        }
    }
}
