/*
 * List widget contract that adds one input field property, as the grouped value chart contract
 * does.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    public interface IGroupedValueListDefinition : IListBaseDefinition
    {
        FieldProperty InputField { get; set; }
    }

}
