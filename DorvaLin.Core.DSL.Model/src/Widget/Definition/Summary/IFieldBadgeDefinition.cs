/*
 * Defines a badge that shows a referenced field instead of a label.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Summary
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IFieldBadgeDefinition : IAbstractBadgeDefinition
    {
        FieldProperty Ref { get; set; }
    }
}
