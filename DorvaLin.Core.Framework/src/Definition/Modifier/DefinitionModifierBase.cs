/*
 * Base class for definition modifiers, with empty hooks for when app definitions, object types and
 * settings are loaded. A subclass overrides only the hooks it needs. The protected helpers walk
 * the definition tree, from app to form to form state. Each level calls the one above it and turns
 * any missing key or null collection into a null result, so callers check just the final value.
 */
using DorvaLin.Core.Base.Setting.Server;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.DSL.Model.Widget.Definition;

namespace DorvaLin.Core.Framework.Definition.Modifier
{
    public abstract class DefinitionModifierBase : IDefinitionModifier
    {
        public virtual void OnAppDefinitionsLoaded(ICraftyAppDefinitions craftyAppDefinitions)
        {
        }

        public virtual void OnObjectTypesLoaded(ICraftyAppDefinitions craftyAppDefinitions, ICraftyObjectTypeDefinitions craftyObjectTypeDefinitions)
        {
        }

        public virtual void OnSettingsLoaded(ICraftyAppDefinitions craftyAppDefinitions, IServerSettings serverSettings)
        {
        }

        /// <summary>
        /// For example, an unknown appId makes GetAppDefinition return null, so GetFormDefinition
        /// returns null, and this method returns null without throwing.
        /// </summary>
        protected StateDefinition GetStateDefinition(ICraftyAppDefinitions craftyAppDefinitions, string appId, string formId, FormState formState)
        {
            var formDefinition = GetFormDefinition(craftyAppDefinitions, appId, formId);

            if (formDefinition?.States != null && formDefinition.States.TryGetValue(formState, out var currentStateDefinition))
            {
                return currentStateDefinition;
            }

            return null;
        }

        protected FormDefinition GetFormDefinition(ICraftyAppDefinitions craftyAppDefinitions, string appId, string formId)
        {
            var inAppDefinition = GetAppDefinition(craftyAppDefinitions, appId);

            // A form with a null Forms map is treated the same as a form id that is not found.
            if (inAppDefinition?.Forms != null && inAppDefinition.Forms.TryGetValue(formId, out var formDefinition))
            {
                return formDefinition;
            }

            return null;
        }

        protected InAppDefinition GetAppDefinition(ICraftyAppDefinitions craftyAppDefinitions, string appId)
        {
            // InApps itself is not null-checked here, unlike Forms and States further down the
            // chain.
            if (!craftyAppDefinitions.InApps.TryGetValue(appId, out var inAppDefinition))
            {
                return null;
            }

            return inAppDefinition;
        }
    }
}
