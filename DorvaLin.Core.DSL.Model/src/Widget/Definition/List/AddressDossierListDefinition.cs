using DorvaLin.Core.DSL.Model.Widget.Attribute;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    /// <summary>
    /// The dossier of an address.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.address.AddressDossierList")]
    public class AddressDossierListDefinition : DossierListDefinition
    {
    }
}
