using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.State;

namespace DorvaLin.Core.DSL.Model.InApp
{
    /// <summary>
    /// Looks up a form, or one state of a form, of an in-app definition; a missing form map,
    /// form or state gives false.
    /// </summary>
    public static class InAppDefinitionExtensions
    {
        public static bool TryGetFormDefinition(this InAppDefinition inAppDefinition, string formId, out FormDefinition formDefinition)
        {
            formDefinition = null;
            return inAppDefinition.Forms != null && formId != null && inAppDefinition.Forms.TryGetValue(formId, out formDefinition);
        }

        public static bool TryGetFormStateDefinition(this InAppDefinition inAppDefinition, string formId, FormState formState, out StateDefinition stateDefinition)
        {
            stateDefinition = null;
            return inAppDefinition.TryGetFormDefinition(formId, out var formDefinition)
                   && formDefinition.States != null
                   && formDefinition.States.TryGetValue(formState, out stateDefinition);
        }
    }
}
