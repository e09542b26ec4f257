/*
 * Looks up custom widget definitions by id; SetDefinitions replaces the whole dictionary at once.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.Model.Widget.Custom
{
    public class CustomWidgetDefinitionRepository : ICustomWidgetDefinitionRepository
    {
        private IReadOnlyDictionary<string, CustomWidgetDefinition> _definitions = new Dictionary<string, CustomWidgetDefinition>();

        public bool TryGetCustomWidgetDefinition(string widgetId, out CustomWidgetDefinition customWidgetDefinition)
        {
            customWidgetDefinition = null;
            // A null id gives false without touching the dictionary; an unknown id gives false
            // with a null definition.
            return widgetId != null && _definitions.TryGetValue(widgetId, out customWidgetDefinition);
        }

        public void SetDefinitions(IReadOnlyDictionary<string, CustomWidgetDefinition> definitions)
        {
            // A null argument resets to an empty dictionary, so lookups keep working.
            _definitions = definitions ?? new Dictionary<string, CustomWidgetDefinition>();
        }
    }
}
