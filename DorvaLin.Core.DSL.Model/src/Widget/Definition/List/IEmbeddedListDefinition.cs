/*
 * Defines an embedded list that adds a mass data source, auto-hiding and a list of actions to the
 * abstract embedded list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IEmbeddedListDefinition : IAbstractEmbeddedListDefinition, IMassDataViewerDefinition, IAutoHidingDefinition
    {
        IList<ActionProperty> Actions { get; set; }
    }
}
