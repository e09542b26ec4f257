/*
 * Adds a translatable caption to a base widget definition.
 */
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    public interface ICaptionedItemDefinition : IBaseWidgetDefinition
    {
        TranslationProperty Caption { get; set; }
    }
}
