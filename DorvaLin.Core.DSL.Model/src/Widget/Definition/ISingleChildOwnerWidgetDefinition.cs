/*
 * Widget that owns a single settable child widget reference.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition
{
    public interface ISingleChildOwnerWidgetDefinition
    {
        IBaseWidgetDefinition Child { get; set; }
    }
}
