/*
 * Form modifier that moves the cancel action for record forms in edit mode that have a non-default
 * header. It removes the header widgets matched by IsCancelButton and inserts a newly built
 * caption-style cancel button first in the left-aligned toolbar. Forms without a header, with a
 * DefaultHeaderViewModel, or in another mode are untouched.
 */
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
    [FormModifier]
    public class EditFormHeaderModifier : IFormModifier
    {
        private readonly IWidgetViewModelFactory _widgetViewModelFactory;

        public EditFormHeaderModifier(IWidgetViewModelFactory widgetViewModelFactory)
        {
            _widgetViewModelFactory = widgetViewModelFactory;
        }

        public void OnAfterFormCreated(IFormViewModel formViewModel)
        {
            if (!formViewModel.IsRecordForm() ||
                formViewModel.Mode != FormState.Edit ||
                formViewModel.Header == null ||
                formViewModel.Header is DefaultHeaderViewModel)
            {
                return;
            }

            // Removal happens before the new button is added, and the new button carries the same
            // command id that IsCancelButton matches.
            formViewModel.Header.RemoveMatchingWidget(IsCancelButton);

            ContainerViewModel<IToolbarDefinition> leftToolbar = formViewModel.FindToolbar(Alignment.LEFT);
            // Without a left toolbar, the existing cancel button has already been removed and no
            // replacement is added.
            if (leftToolbar == null)
            {
                return;
            }

            ToolbarCommandButtonViewModel cancelButtonViewModel = CreateCancelButtonViewModel(formViewModel);
            // Index 0 places the new button before the other items of the left toolbar.
            leftToolbar.AddChild(cancelButtonViewModel, 0);
        }

        private bool IsCancelButton(IWidgetViewModel widgetViewModel)
        {
            var toolbarCommandButtonViewModel = widgetViewModel as ToolbarCommandButtonViewModel;

            return toolbarCommandButtonViewModel != null &&
                   toolbarCommandButtonViewModel.CommandId == "smartdesign.base.cancel";
        }

        private ToolbarCommandButtonViewModel CreateCancelButtonViewModel(IFormViewModel formViewModel)
        {
            var cancelButtonDefinition = CreateCancelButtonDefinition();
            return _widgetViewModelFactory.CreateWidgetViewModel(cancelButtonDefinition, formViewModel) as ToolbarCommandButtonViewModel;
        }

        private ToolbarCommandButtonDefinition CreateCancelButtonDefinition()
        {
            var cancelButtonDefinition = new ToolbarCommandButtonDefinition {
                                                                                Style = ButtonStyle.CAPTION
                                                                            };

            // Uses the command id that IsCancelButton matches, together with the caption-only
            // style set above.
            cancelButtonDefinition.Command = new CommandProperty("smartdesign.base.cancel");
            return cancelButtonDefinition;
        }
    }
}
