using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.ContactPersons
{
    /// <summary>
    /// The contact persons of a company, as an embedded list.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.address.ContactPersonsList")]
    public class ContactPersonsListDefinition : EmbeddedListDefinition
    {
    }
}
