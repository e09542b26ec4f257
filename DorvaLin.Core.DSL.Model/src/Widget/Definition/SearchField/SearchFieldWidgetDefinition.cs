/*
 * Describes the search field widget: the target viewer as a string, a string list of widgets to
 * hide, and a flag for hiding the target viewer when empty, each keyed by its attribute.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.SearchField
{
    [WidgetDefinitionFullName("smartdesign.base.SearchFieldWidget")]
    public class SearchFieldWidgetDefinition : WidgetDefinition, ISearchFieldWidgetDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "targetViewer")]
        public string TargetViewer { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "widgetsToHide")]
        public IList<string> WidgetsToHide { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "hideTargetViewerWhenEmpty")]
        public bool HideTargetViewerWhenEmpty { get; set; }
    }
}
