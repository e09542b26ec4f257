/*
 * Defines a search field widget that targets a viewer and can hide other widgets. These are
 * referenced as plain strings, so nothing here checks that they exist.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.SearchField
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface ISearchFieldWidgetDefinition : IWidgetDefinition
    {
        string TargetViewer { get; set; }
        IList<string> WidgetsToHide { get; set; }
        bool HideTargetViewerWhenEmpty { get; set; }
    }
}
