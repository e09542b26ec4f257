using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Summary
{
    /// <summary>
    /// The quick actions of an address (call, mail, route) in its record summary.
    /// </summary>
    public interface IAddressActionsDefinition : IWidgetDefinition
    {
    }

    [WidgetDefinitionFullName("smartdesign.address.AddressActions")]
    public class AddressActionsDefinition : WidgetDefinition, IAddressActionsDefinition
    {
    }
}
