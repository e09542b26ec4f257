/*
 * Declares a duration edit widget with no settings; the class exists only to carry its interface
 * and its internal full widget name.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Internal.Duration
{
    /// <summary>
    /// Edits a duration field.
    /// </summary>
    public interface IDurationEditDefiniton : IWidgetDefinition
    {
    }

    [WidgetDefinitionFullName("dorvalin.internal.DurationEdit")]
    public class DurationEditDefiniton : WidgetDefinition, IDurationEditDefiniton
    {
    }
}
