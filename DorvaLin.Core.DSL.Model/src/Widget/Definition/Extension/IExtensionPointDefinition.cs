using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Extension
{
    /// <summary>
    /// <b>DECLARE an extension point (Embedded, Menu)</b>
    /// </summary>
    /// <remarks>
    /// The extension point owns all contributions based on the entity's "AppId".
    /// </remarks>
    public interface IExtensionPointDefinition : IWidgetDefinition
    {
        /// <summary>
        /// A string id for this point.
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// Extensions listed directly on the point, held as an editable list.
        /// </summary>
        IList<ExtensionProperty> Extensions { get; set; }
    }
}
