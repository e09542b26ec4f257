/*
 * Widget trait that carries one Alignment, which is NONE unless set.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    public interface IAlignedItemDefinition
    {
        Alignment Alignment { get; set; }
    }
}
