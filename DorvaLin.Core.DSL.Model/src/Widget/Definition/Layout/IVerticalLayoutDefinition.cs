/*
 * Defines a vertical container layout with an integer Ratio list. Nothing here ties the list's
 * length to the number of children.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Layout
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IVerticalLayoutDefinition : IContainerDefinition, ILayoutDefinition
    {
        IList<int> Ratio { get; set; }
    }
}
