/*
 * Adds a mass data source to the captioned item definition. The dossier, embedded, link, plain and
 * table lists here all build on it.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IMassDataViewerDefinition : ICaptionedItemDefinition
    {
        MassDataContextItemProperty DataSource { get; set; }
    }
}
