/*
 * Form modifier for opportunity-position record forms opened in edit mode. It looks up the
 * "smartdesign.opportunity.apply" command definition from the repository and changes its style to
 * non-primary and its label to a localized caption.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
    [FormModifier]
    public class OpportunityPositionEditFormModifier : IFormModifier
    {
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;

        public OpportunityPositionEditFormModifier(ICommandDefinitionRepository commandDefinitionRepository)
        {
            _commandDefinitionRepository = commandDefinitionRepository;
        }

        public void OnAfterFormCreated(IFormViewModel formViewModel)
        {
            // The record's type name is converted to UpperCaseString before it is compared with
            // ObjectTypeNames.OpportunityPosition.
            if ((UpperCaseString)formViewModel.GetRecordObjectTypeName() == ObjectTypeNames.OpportunityPosition && formViewModel.Mode == Model.Form.FormState.Edit)
            {
                ChangeApplyButtonLayout();
            }
        }

        private void ChangeApplyButtonLayout()
        {
            try
            {
                // If the lookup throws DefinitionNotFoundException, it is caught below before
                // either assignment runs, so nothing is changed.
                CommandDefinition applyButtonCommandDefinition = _commandDefinitionRepository.GetCommandDefinition("smartdesign.opportunity.apply");
                applyButtonCommandDefinition.Style = CommandStyle.NonPrimary;
                applyButtonCommandDefinition.Label = Strings.OpportunityPositionEditApplyCaption;
            }
            catch (Model.Common.DefinitionNotFoundException)
            {
            }
        }
    }
}
