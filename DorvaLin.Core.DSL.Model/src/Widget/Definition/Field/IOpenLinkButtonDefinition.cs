using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    /// <summary>
    /// A button that has an icon but no CommandProperty; its target comes from the referenced
    /// field.
    /// </summary>
    public interface IOpenLinkButtonDefinition : IAbstractButtonDefinition
    {
        /// <summary>
        /// The fields with the URL to open.
        /// </summary>
        FieldProperty Ref { get; set; }
    }
}
