/*
 * Registers a fallback dossier list form in the internal app when the server supports the
 * in-dossier query filter and the base app defines no DossierList form of its own. The form
 * dorvalin.internal.DossierList has a single View state with a default header and a dossier list
 * body. Its context has one entry: a primary, imported and required dossier mass data item named
 * "md". An external transition from smartdesign.base.ShowTable to the new form is appended as
 * well.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
    [DefinitionModifier]
    public class FallbackDossierListFormDefinitionModifier : DefinitionModifierBase
    {
        private readonly IServerFeatureSet _serverFeatureSet;

        public FallbackDossierListFormDefinitionModifier(IServerFeatureSet serverFeatureSet)
        {
            _serverFeatureSet = serverFeatureSet;
        }
        
        public override void OnAppDefinitionsLoaded(ICraftyAppDefinitions craftyAppDefinitions)
        {
            base.OnAppDefinitionsLoaded(craftyAppDefinitions);

            if (!_serverFeatureSet.IsInDossierQueryFilter.IsAvailable)
            {
                return;
            }

            // Any of three cases stops the change: there is no base app, the base app already has
            // smartdesign.base.DossierList, or there is no internal app to host the fallback.
            if (!craftyAppDefinitions.InApps.TryGetValue("smartdesign.base", out var baseServiceInAppDefinition)
                || baseServiceInAppDefinition.TryGetFormDefinition("smartdesign.base.DossierList", out _)
                || !craftyAppDefinitions.InApps.TryGetValue("dorvalin.internal", out var dorvalinInAppDefinition))
            {
                return;
            }

            var formDefinition = CreateFormDefinition();
            dorvalinInAppDefinition.Forms ??= new Dictionary<string, FormDefinition>();
            // The indexer replaces any form already stored under the same id instead of failing on
            // a duplicate.
            dorvalinInAppDefinition.Forms[formDefinition.Id] = formDefinition;

            // The transition list is created if null, and the transition is appended. ShowTable is
            // the first argument and the new form's id is the second.
            dorvalinInAppDefinition.ExternalTransitions ??= new List<Model.Navigation.TransitionDefinition>();
            dorvalinInAppDefinition.ExternalTransitions.Add(
                new Model.Navigation.TransitionDefinition("smartdesign.base.ShowTable", formDefinition.Id));
        }

        private FormDefinition CreateFormDefinition()
        {
            return new FormDefinition("dorvalin.internal.DossierList", "dorvalin.internal")
            {
                Context = CreateContext(),
                States = new Dictionary<FormState, StateDefinition>()
                {
                    {
                        FormState.View,
                        new StateDefinition()
                        {
                            Mode = FormState.View,
                            Header = new DefaultHeaderDefinition(),
                            Content = new DossierListDefinition()
                        }
                    }
                }
            };
        }

        private ContextDefinition CreateContext()
        {
            var context = new ContextDefinition();
            var contextEntryDefinition = new ContextEntryDefinition("md",
                new DossierMassDataContextItemDefinition())
                {
                    Imported = true, Primary = true, Optional = false
                };

            context.Add(contextEntryDefinition);
            return context;
        }
    }
}
