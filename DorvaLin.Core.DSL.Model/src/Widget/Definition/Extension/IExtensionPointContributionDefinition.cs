using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Extension
{
    /// <summary>
    /// <b>DECLARE a component as only contributing to an extension point (Embedded, Menu)</b>
    /// </summary>
    /// <remarks>
    /// A MENU or EMBEDEDD extension contribution defines the contribution of an extension to an extension point, however never owns it.
    /// </remarks>
    public interface IExtensionPointContributionDefinition : IWidgetDefinition
    {
        /// <summary>
        /// Names the target extension point by a string id, the same kind of value as
        /// IExtensionPointDefinition.Id.
        /// </summary>
        string ExtensionPointId { get; set; }

        string ContributionId { get; set; }

        ExtensionProperty Extension { get; set; }
    }
}
