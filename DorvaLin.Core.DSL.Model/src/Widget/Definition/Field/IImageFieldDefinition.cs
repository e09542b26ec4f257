/*
 * Image field with an optional pixel height, where null leaves the height unset.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    public interface IImageFieldDefinition : IAbstractFieldDefinition, IAutoHidingDefinition
    {
        int? HeightInPixels { get; set; }
    }
}
