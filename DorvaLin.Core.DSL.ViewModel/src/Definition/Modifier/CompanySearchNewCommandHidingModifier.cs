/*
 * Removes the "new linked contact" and "new linked company" commands from the View state of the
 * address app's company search form once app definitions are loaded. OnAppDefinitionsLoaded
 * handles two header shapes. A configurable header has toolbars that hold item lists of command
 * buttons, and a whole item list is dropped when any button in it carries one of the two command
 * ids. A default header keeps action defaults, and the group action with contribution point
 * "newLinkedMenu" is dropped from them.
 */
using System;
using System.Linq;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
    [DefinitionModifier]
    public class CompanySearchNewCommandHidingModifier: DefinitionModifierBase
    {
        private const string APPID_ADDRESS = "smartdesign.address";
        private const string FORMID_COMPANYSEARCH = "smartdesign.address.CompanySearch";

        private const string COMMANDID_NEWLINKEDCONTACT = "smartdesign.address.new_linked_contact";
        private const string COMMANDID_NEWLINKEDCOMPANY = "smartdesign.address.new_linked_company";

        public override void OnAppDefinitionsLoaded(ICraftyAppDefinitions craftyAppDefinitions)
        {
            var companySearchFormDefinition =
                GetStateDefinition(
                    craftyAppDefinitions, APPID_ADDRESS, FORMID_COMPANYSEARCH, FormState.View);
            // A missing state definition means there is nothing to hide, so the method returns
            // without changes.
            if (companySearchFormDefinition == null)
            {
                return;
            }

            // The configurable header is tested first, so a header matching both interfaces is
            // handled only through its toolbars.
            if (companySearchFormDefinition.Header is IConfigurableFormHeaderDefinition headerDefinition)
            {
                RemoveNewLinkedCommands(headerDefinition);
            }
            else if(companySearchFormDefinition.Header is IDefaultHeaderDefinition defaultHeaderDefinition)
            {
                RemoveNewLinkedCommands(defaultHeaderDefinition);
            }
        }

        private void RemoveNewLinkedCommands(IConfigurableFormHeaderDefinition headerDefinition)
        {
            var toolbars = headerDefinition.Children.OfType<IToolbarDefinition>();
            foreach (var toolbarDefinition in toolbars)
            {
                // At most one item list per toolbar is removed: the first one holding a matching
                // button. Further matching lists in the same toolbar stay.
                if (FindNewLinkedCommandList(toolbarDefinition, out var toolbarItemListDefinition))
                {
                    // Removal changes the toolbar's own children, not the header's children being
                    // enumerated, so the loop over toolbars keeps running over an unchanged
                    // sequence.
                    toolbarDefinition.Children.Remove(toolbarItemListDefinition);
                }
            }
        }

        private bool FindNewLinkedCommandList(IToolbarDefinition toolbarDefinition, 
            out IToolbarItemListDefinition toolbarItemListDefinition)
        {
            // Only lists of the concrete ToolbarItemListDefinition type are considered. The out
            // value is null when none match, and the bool result mirrors that.
            toolbarItemListDefinition = toolbarDefinition.Children
                .OfType<ToolbarItemListDefinition>()
                .FirstOrDefault(IsNewLinkedCommandList);
            return toolbarItemListDefinition != null;
        }

        private bool IsNewLinkedCommandList(IToolbarItemListDefinition toolbarItemListDefinition)
        {
            return toolbarItemListDefinition.Children
                .OfType<ToolbarCommandButtonDefinition>()
                .Any(IsNewLinkedCommandButton);
        }

        private bool IsNewLinkedCommandButton(IToolbarCommandButtonDefinition toolbarCommandButtonDefinition)
        {
            return HasCommandId(toolbarCommandButtonDefinition, COMMANDID_NEWLINKEDCONTACT)
                   || HasCommandId(toolbarCommandButtonDefinition, COMMANDID_NEWLINKEDCOMPANY);
        }

        private bool HasCommandId(IToolbarCommandButtonDefinition toolbarCommandButtonDefinition, string commandId)
        {
            // A null Command gives a null Id, which equals neither command id, so such buttons
            // never match. The comparison ignores case.
            return string.Equals(((HeaderActionProperty) toolbarCommandButtonDefinition.Command)?.Id, commandId,
                StringComparison.OrdinalIgnoreCase);
        }

        private void RemoveNewLinkedCommands(IDefaultHeaderDefinition headerDefinition)
        {
            // A null ActionDefaults list counts as having no match, and only the first matching
            // group is removed.
            var newLinkedMenuAction = headerDefinition.ActionDefaults
                ?.FirstOrDefault(IsNewLinkedMenuAction);
            if (newLinkedMenuAction != null)
            {
                headerDefinition.ActionDefaults.Remove(newLinkedMenuAction);
            }
        }

        private bool IsNewLinkedMenuAction(ActionProperty actionProperty)
        {
            // Only GroupProperty actions qualify, and case is ignored, so "NEWLINKEDMENU" matches
            // as well.
            return actionProperty is GroupProperty groupProperty
                && string.Equals("newLinkedMenu", groupProperty.ContributionPointId, StringComparison.OrdinalIgnoreCase);
        }
    }
}
