/*
 * Extends the field widget definition with one setting, the number of visible rows.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    [WidgetDefinitionFullName("smartdesign.base.TextFieldWidget")]
    public class TextFieldWidgetDefinition : FieldWidgetDefinition, ITextFieldWidgetDefinition
    {
        /// <summary>
        /// Nullable, so an unset value stays null and is told apart from an explicit 0.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "visibleRows")]
        public int? VisibleRows { get; set; }
    }
}
