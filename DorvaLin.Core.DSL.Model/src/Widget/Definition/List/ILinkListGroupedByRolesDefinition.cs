/*
 * Defines an auto-hiding mass data list of links grouped by roles, with a translated empty-list
 * message and a separate search filter data item.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface ILinkListGroupedByRolesDefinition : IListBaseDefinition, IMassDataViewerDefinition, IAutoHidingDefinition
    {
        TranslationProperty EmptyListMessage { get; set; }
        MassDataContextItemProperty SearchFilter { get; set; }
    }
}
