/*
 * Defines a captioned tag selector widget with a translated popover caption and a plain string
 * TagSource.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface ITagSelectorWidgetDefinition : IWidgetDefinition, ICaptionedItemDefinition
    {
        TranslationProperty PopoverCaption { get; set; }
        string TagSource { get; set; }
    }
}
