/*
 * Declares the business card widget definition as an interface and a class with no members. The
 * class adds only its full name to what WidgetDefinition provides.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.BusinessCard
{
    /// <summary>
    /// Shows a scanned business card.
    /// </summary>
    public interface IBusinessCardDefinition : IWidgetDefinition
    {
    }

    [WidgetDefinitionFullName("smartdesign.address.BusinessCard")]
    public class BusinessCardDefinition : WidgetDefinition, IBusinessCardDefinition
    {
    }
}
