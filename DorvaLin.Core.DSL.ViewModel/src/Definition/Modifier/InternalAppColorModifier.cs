/*
 * Copies the color of each listed official app onto its paired shadow app. A pair is used only
 * when both app ids are present in the loaded in-app definitions and the official app has a color.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
    [DefinitionModifierAttribute]
    public class InternalAppColorModifier : DefinitionModifierBase
    {
        /// <summary>
        /// Each key names the app whose color is overwritten, and its value names the app the color
        /// is taken from.
        /// </summary>
        private static readonly IDictionary<string, string> InternalAppMapping = new Dictionary<string, string>
        {
            {"dorvalin.holiday", "smartdesign.holiday"},
            {"dorvalin.maps", "smartdesign.map"},
            {"dorvalin.smartsearch", "smartdesign.smartsearch"},
        };

        public override void OnAppDefinitionsLoaded(ICraftyAppDefinitions craftyAppDefinitions)
        {
            foreach (var entry in InternalAppMapping)
            {
                if (craftyAppDefinitions.InApps.TryGetValue(entry.Key, out InAppDefinition shadowAppDefinition) && craftyAppDefinitions.InApps.TryGetValue(entry.Value, out InAppDefinition officialAppDefinition))
                {
                    // A null color on the official app leaves the shadow app's own color
                    // unchanged, rather than clearing it.
                    if (officialAppDefinition.Color != null)
                    {
                        shadowAppDefinition.Color = officialAppDefinition.Color;
                    }
                }
            }
        }
    }
}
