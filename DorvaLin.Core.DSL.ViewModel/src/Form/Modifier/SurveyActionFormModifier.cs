/*
 * On questionnaire record forms in edit mode, swaps the open link button for a
 * SurveyActionGroupViewModel. The group is initialized from the button's own definition and placed
 * first in the root container. Forms without the button are not changed.
 */
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Survey;
using DorvaLin.Core.Framework.Form;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
    [FormModifier]
    public class SurveyActionFormModifier : FormModifier
    {
        public override void OnAfterFormCreated(IFormViewModel formViewModel)
        {
            // Exits unless all three conditions hold: a record form, edit mode and the
            // GWQUESTIONAIRE object type.
            if (!formViewModel.IsRecordForm() ||
                formViewModel.Mode != FormState.Edit ||
                formViewModel.GetRecordObjectTypeName() != "GWQUESTIONAIRE")
            {
                return;
            }

            var existingOpenLinkButton = formViewModel.FindWidgetByType<OpenLinkButtonViewModel>();
            if (existingOpenLinkButton is null)
            {
                return;
            }

            // The open link button is replaced by a SurveyActionGroupViewModel built from the same definition.
            var surveyActionGroup = IOC.Construct<SurveyActionGroupViewModel>();
            // The group takes the button's definition and the form, so it is configured from the
            // same definition data.
            surveyActionGroup.Initialize(existingOpenLinkButton.BaseDefinition, formViewModel);

            // Matches by reference, so only the button found above is removed.
            formViewModel.RemoveMatchingWidget(widget => widget == existingOpenLinkButton);
            AddWidgetToRootContainer(formViewModel, surveyActionGroup, 0);
        }
    }
}
