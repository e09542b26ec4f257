using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    /// <summary>
    /// Adds enablement and read-only conditions on top of visibility. Focus, by contrast, is a
    /// plain bool.
    /// </summary>
    public interface IWidgetDefinition : IWidgetDefinitionWithVisibility, IBaseWidgetDefinition
    {
        ConditionProperty Enablement { get; set; }

        ConditionProperty ReadOnly { get; set; }

        /// <summary>
        /// Defines whether this widget will get the focus once entering a read or edit form
        /// </summary>
        bool Focus { get; set; }
    }
}
