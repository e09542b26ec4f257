/*
 * Defines a badge whose text is a scriptable string label.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Summary
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IBadgeDefinition : IAbstractBadgeDefinition
    {
        ScriptableProperty<string> Label { get; set; }
    }
}
