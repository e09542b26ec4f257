/*
 * After a navigation inside a frame, redirects to a record dossier view when one applies. A series
 * of guards returns early unless the dossier command is defined, the request opens a record, the
 * target form is not being edited, and the form's context holds a dossier mass-data item. Only
 * when all of these hold does it issue a second navigation, to the dossier intent in the same
 * frame, carrying that item as the main context.
 */
using System.Linq;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Modifier
{
    [LayoutModifier]
    public class RecordDossierLayoutModifier : LayoutModifierBase
    {
        private readonly INavigationDecisionService _navigationDecisionService;
        private readonly DorvaLin.Core.DSL.Model.ICommandDefinitionRepository _commandDefinitionRepository;

        public RecordDossierLayoutModifier(INavigationDecisionService navigationDecisionService, DorvaLin.Core.DSL.Model.ICommandDefinitionRepository commandDefinitionRepository)
        {
            _navigationDecisionService = navigationDecisionService;
            _commandDefinitionRepository = commandDefinitionRepository;
        }

        /// <summary>
        /// Intents are compared by Id, so these properties act as identifiers both for the checks
        /// and for the follow-up request.
        /// </summary>
        private static readonly IntentProperty DossierIntentProperty = new IntentProperty("dorvalin.internal.ShowRecordDossier");
        private static readonly IntentProperty OpenRecordIntentProperty = new IntentProperty("smartdesign.base.OpenRecord");

        public override void OnAfterNavigateInFrame(IFrame frame, NavigationRequest navigationRequest, LayoutInfo layoutInfo)
        {
            if (!_commandDefinitionRepository.CommandExists(DossierIntentProperty.Id))
            {
                return;
            }

            // Continues when either the intent is the open-record intent or the target is a record
            // form; it stops only when neither holds.
            if (!((BaseCommandDefinition)navigationRequest.Intent).Id.Equals(OpenRecordIntentProperty.Id) && !navigationRequest.TargetForm.IsRecordForm())
            {
                return;
            }

            if (navigationRequest.TargetForm.Mode == DorvaLin.Core.DSL.Model.Form.FormState.Edit)
            {
                return;
            }

            // Only the first dossier item in the target form's context is passed on.
            var dossierContextItem = navigationRequest.TargetForm.Context.GetContextItemsOfType<DossierMassDataContextItem>().FirstOrDefault();
            if (dossierContextItem is null)
            {
                return;
            }

            // A plain navigation (no flags) that hands the dossier context item to the new form as its main
            // context.
            var additionalOptions = new NavigationOptions(NavigationFlags.None)
                .WithExportedContext(context => context.ExportMain(dossierContextItem));
            // The new request targets the same form and is navigated in the same frame, using the
            // incoming layout info.
            var request = _navigationDecisionService.CreateNavigationRequest(navigationRequest.TargetForm, DossierIntentProperty, additionalOptions);
            frame.Navigate(request, layoutInfo);
        }
    }
}
