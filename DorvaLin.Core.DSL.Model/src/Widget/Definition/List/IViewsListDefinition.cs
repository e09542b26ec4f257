/*
 * Defines a captioned list widget whose views come from a single ObjectTypeProperty.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    public interface IViewsListDefinition : IListBaseDefinition, ICaptionedItemDefinition
    {
        ObjectTypeProperty ObjectTypeViews { get; set; }
    }
}
