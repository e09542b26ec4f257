using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Settings
{
    /// <summary>
    /// The app's settings screen (the "dorvalin.settings" app). The app shell gives it its own
    /// settings view model; the children are shown below the settings themselves.
    /// </summary>
    [WidgetDefinitionFullName("dorvalin.internal.Settings")]
    public class SettingsDefinition : WidgetDefinition, IMultipleChildOwnerWidgetDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; }
    }
}
