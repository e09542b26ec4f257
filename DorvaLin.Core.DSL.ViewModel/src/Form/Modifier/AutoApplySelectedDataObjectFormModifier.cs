/*
 * Form modifier that acts on forms whose definition id contains one of a fixed set of
 * search-related substrings. On those forms it removes the apply-link command from the form header
 * and sets that command as the entry action of list widgets instead. Header handling depends on
 * the header type: a DefaultHeaderViewModel has its DefaultActions filtered, and a
 * FormHeaderViewModel has matching toolbar buttons removed. The header checks and the list entry
 * action use the same command id constant.
 */
using System;
using System.Linq;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
    [FormModifier]
    public class AutoApplySelectedDataObjectFormModifier : IFormModifier
    {
        /// <summary>
        /// Matched with string.Contains, which is ordinal and case-sensitive: "MyCompanySearchForm"
        /// qualifies, "companysearch" does not.
        /// </summary>
        private static readonly string[] _autoAppliedFormIdSubstrings = {
            "LinkSearch",
            "LinkFieldSearch",
            "CompanySearch"
        };

        private const string APPLY_COMMAND_ID = "smartdesign.base.apply_link";

        public void OnAfterFormCreated(IFormViewModel formViewModel)
        {
            // A null form, a null definition or a null or empty id ends here without changes.
            if (!ShouldApplySelectionAutomatically(formViewModel))
            {
                return;
            }

            RemoveApplyButtonFromHeader(formViewModel);
            SetEntryActionsForLists(formViewModel);
        }

        private void RemoveApplyButtonFromHeader(IFormViewModel formViewModel)
        {
            if (formViewModel.Header is DefaultHeaderViewModel)
            {
                DefaultHeaderToolbarViewModel actionToolbar = ((DefaultHeaderViewModel) formViewModel.Header).ActionToolbar;
                if (actionToolbar?.DefaultActions != null)
                {
                    // DefaultActions is reassigned with every action except apply-link
                    // CommandProperty actions; a null toolbar or a null action list is left alone.
                    actionToolbar.DefaultActions = actionToolbar.DefaultActions.Where(
                        action =>
                        {
                            return !IsApplyLinkAction(action);
                        });
                }
                // Returning here means a default header is never also handled by the
                // FormHeaderViewModel branch.
                return;
            }

            if (formViewModel.Header is FormHeaderViewModel)
            {
                formViewModel.Header.RemoveMatchingWidget(this.IsApplyLinkButton);
            }
        }

        private void SetEntryActionsForLists(IFormViewModel formViewModel)
        {
            // One CommandProperty instance is shared by both list types.
            CommandProperty applyCommand = new CommandProperty(APPLY_COMMAND_ID);

            SetEntryActionForList<ListViewModel>(formViewModel, applyCommand);
            SetEntryActionForList<EmbeddedListViewModel>(formViewModel, applyCommand);
        }

        private bool ShouldApplySelectionAutomatically(IFormViewModel formViewModel)
        {
            // Third-party desyl customizations might not be aware of the formViewModel being nullable.
            // We ignored resharper's null conditional to make sure they don't break with the method's change to accept null.
            #pragma warning disable 472
            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            string formId = formViewModel != null ? formViewModel.Definition?.Id : null;
            #pragma warning restore 472

            if (String.IsNullOrEmpty(formId))
            {
                return false;
            }

            // If formId contains any of the strings in _autoAppliedFormIdSubstrings, return true.
            foreach (string wantToAutoApply in _autoAppliedFormIdSubstrings)
            {
                if (formId.Contains(wantToAutoApply))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsApplyLinkAction(ActionProperty actionProperty)
        {
            return
                actionProperty is CommandProperty &&
                ((CommandProperty)actionProperty).Id == APPLY_COMMAND_ID;
        }

        private bool IsApplyLinkButton(IWidgetViewModel widgetViewModel)
        {
            var toolbarCommandButtonViewModel = widgetViewModel as ToolbarCommandButtonViewModel;

            return toolbarCommandButtonViewModel != null &&
                toolbarCommandButtonViewModel.CommandId == APPLY_COMMAND_ID;
        }

        /// <summary>
        /// Sets the <paramref name="entryAction" /> as entry action for all lists of the specified type.
        /// </summary>
        private void SetEntryActionForList<TViewModelType>(IFormViewModel formViewModel, ActionProperty entryAction)
            where TViewModelType : MassDataListViewModel
        {
            // Only the list that FindWidgetByType returns is changed; if none is found, the form
            // is left as it is.
            TViewModelType listViewModel = formViewModel.FindWidgetByType<TViewModelType>();

            if (listViewModel != null)
            {
                listViewModel.EntryAction = entryAction;
            }
        }
    }
}
