/*
 * Defines an auto-hiding headline container whose title and subtitle are each an abstract field
 * definition.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Summary
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IHeadlineDefinition : IContainerDefinition, IAutoHidingDefinition
    {
        IAbstractFieldDefinition Title { get; set; }
        IAbstractFieldDefinition SubTitle { get; set; }
    }
}
