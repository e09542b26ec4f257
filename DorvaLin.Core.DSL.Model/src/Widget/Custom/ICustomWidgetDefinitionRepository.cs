/*
 * Custom widget definitions by widget id. SetDefinitions installs the whole map, and the Try
 * lookup reports a miss through its bool result.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.Model.Widget.Custom
{
    public interface ICustomWidgetDefinitionRepository
    {
        bool TryGetCustomWidgetDefinition(string widgetId, out CustomWidgetDefinition customWidgetDefinition);

        void SetDefinitions(IReadOnlyDictionary<string, CustomWidgetDefinition> definitions);
    }
}
