/*
 * Extends the field widget with one nullable VisibleRows setting, where null means no row count is
 * set.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface ITextFieldWidgetDefinition : IFieldWidgetDefinition
    {
        int? VisibleRows { get; set; }
    }
}
