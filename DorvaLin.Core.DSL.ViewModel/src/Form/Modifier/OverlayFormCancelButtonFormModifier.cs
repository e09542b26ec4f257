/*
 * Adds a cancel action to forms shown as overlays when their header does not already offer one.
 * OnAfterFormCreated proceeds only for an overlay intent or an overlay popup style, then branches
 * on the header type. A DefaultHeaderViewModel gets the cancel command appended to its view
 * toolbar's default actions. A FormHeaderViewModel gets a caption-style cancel button inserted at
 * the front of its right-aligned toolbar. Both branches decide what counts as cancel through
 * IsCancelCommandId, and headers of any other type are left unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
    [FormModifier]
    public class OverlayFormCancelButtonFormModifier : FormModifier
    {
        /// <summary>
        /// Command ids that count as cancel; the set is static and shared by every instance.
        /// </summary>
        private static readonly ISet<string> CancelCommandIds = new HashSet<string>
        {
            "smartdesign.base.cancel",
            "dorvalin.internal.Close",
        };

        /// <summary>
        /// Resolves a command id to its definition, so a command whose Delegate is a cancel id also
        /// counts as cancel.
        /// </summary>
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;
        /// <summary>
        /// Builds the view model for the inserted cancel button.
        /// </summary>
        private readonly IWidgetViewModelFactory _widgetViewModelFactory;

        public OverlayFormCancelButtonFormModifier(
            ICommandDefinitionRepository commandDefinitionRepository,
            IWidgetViewModelFactory widgetViewModelFactory)
        {
            _commandDefinitionRepository = commandDefinitionRepository;
            _widgetViewModelFactory = widgetViewModelFactory;
        }

        public override void OnAfterFormCreated(IFormViewModel formViewModel)
        {
            // Both conditions have to fail before the form is skipped, so an overlay popup gets the
            // button even when it was not opened through an overlay intent.
            if (formViewModel.SourceIntent?.Type != IntentType.Overlay && formViewModel.PopupStyle != PopupStyle.Overlay)
            {
                return;
            }

            // A header of any other type, or a null header, matches no case, so the form is left
            // as built.
            switch (formViewModel.Header)
            {
                case DefaultHeaderViewModel defaultHeaderViewModel:
                    ProcessDefaultHeader(defaultHeaderViewModel);
                    break;
                case FormHeaderViewModel formHeaderViewModel:
                    ProcessFormHeader(formViewModel, formHeaderViewModel);
                    break;
            }
        }

        private void ProcessDefaultHeader(DefaultHeaderViewModel defaultHeaderViewModel)
        {
            // Exits when there is no view toolbar to add to, or when either toolbar already holds
            // a cancel action, so a second cancel is never added; a missing action toolbar or a
            // null action list just evaluates as not found.
            if (defaultHeaderViewModel.ViewToolbar is null ||
                defaultHeaderViewModel.ViewToolbar.DefaultActions?.Any(IsCancelAction) == true ||
                defaultHeaderViewModel.ActionToolbar?.DefaultActions?.Any(IsCancelAction) == true)
            {
                return;
            }

            // The copy constructor runs before the initializer's Add, so existing actions keep
            // their order and cancel goes last; for example [A, B] becomes [A, B, cancel], and a
            // null list becomes [cancel].
            defaultHeaderViewModel.ViewToolbar.DefaultActions = new List<ActionProperty>(
                defaultHeaderViewModel.ViewToolbar?.DefaultActions ?? Enumerable.Empty<ActionProperty>())
            {
                new CommandProperty("smartdesign.base.cancel"),
            };
        }

        /// <summary>
        /// Only CommandProperty actions can be cancel; any other ActionProperty kind yields false.
        /// </summary>
        private bool IsCancelAction(ActionProperty actionProperty)
        {
            return actionProperty is CommandProperty commandProperty &&
                   IsCancelCommandId(commandProperty.Id);
        }

        private void ProcessFormHeader(IFormViewModel formViewModel, FormHeaderViewModel formHeaderViewModel)
        {
            // A button is added only when no toolbar command button bound to a cancel command is
            // found anywhere in the header.
            if (formHeaderViewModel.FindWidgetByCondition(IsCancelButton) is null)
            {
                AddMissingCancelButton(formViewModel, formHeaderViewModel);
            }
        }

        private bool IsCancelButton(IWidgetViewModel widgetViewModel)
        {
            return widgetViewModel is ToolbarCommandButtonViewModel commandButtonViewModel &&
                   IsCancelCommandId(commandButtonViewModel.CommandId);
        }

        private void AddMissingCancelButton(IFormViewModel formViewModel, FormHeaderViewModel formHeaderViewModel)
        {
            // Without a right-aligned toolbar there is no destination, and the form keeps no
            // cancel button.
            if (formHeaderViewModel.FindWidgetByCondition(
                widgetViewModel =>
                    widgetViewModel is ToolbarViewModel toolbarViewModel &&
                    toolbarViewModel.Alignment == Alignment.RIGHT) is not ToolbarViewModel destinationToolbar)
            {
                return;
            }

            var cancelButton = new ToolbarCommandButtonDefinition { Style = ButtonStyle.CAPTION, Command = new CommandProperty("smartdesign.base.cancel") };
            var cancelWidgetViewModel = _widgetViewModelFactory.CreateWidgetViewModel(cancelButton, formViewModel);

            // Index 0 puts the new button ahead of the toolbar's existing children.
            destinationToolbar.AddChild(cancelWidgetViewModel, 0);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so there are two routes. The first is a direct match
        /// of a non-empty id in the set. The second looks the id up and matches the definition's
        /// Delegate. For example, "dorvalin.internal.Close" matches directly, while a command whose
        /// definition delegates to "smartdesign.base.cancel" matches through the lookup.
        /// </summary>
        private bool IsCancelCommandId(string commandId)
        {
            return !string.IsNullOrEmpty(commandId) && CancelCommandIds.Contains(commandId) ||
                   _commandDefinitionRepository.TryGetCommandDefinition(commandId, out var command) &&
                   !string.IsNullOrEmpty(command.Delegate) && CancelCommandIds.Contains(command.Delegate);
        }
    }
}
