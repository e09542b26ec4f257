/*
 * Gives the map app's map form a default "massData" context entry. This happens only when the form
 * is found and its context has no entries yet, so a context that was already defined is kept as
 * loaded.
 */
using System.Linq;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
    [DefinitionModifierAttribute]
    public class MapFormContextModifier : DefinitionModifierBase
    {
        private const string APPID_MAP = "smartdesign.map";
        private const string FORMID_MAP = "smartdesign.map.Map";

        public override void OnAppDefinitionsLoaded(ICraftyAppDefinitions craftyAppDefinitions)
        {
            var mapForm = GetFormDefinition(craftyAppDefinitions, APPID_MAP, FORMID_MAP);
            // A null form means there is nothing to change, and any existing entry counts as a
            // defined context.
            if (mapForm == null || mapForm.Context.Entries.Any())
                return;
            var massDataContext = new MassDataContextItemDefinition();
            // The entry is registered under the key "massData". The two flags are passed unchanged
            // to Context.Add.
            mapForm.Context.Add("massData", massDataContext, true, true);
        }
    }
}
