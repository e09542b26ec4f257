/*
 * Extends the field widget with a MassDataContextItemProperty search filter and a mandatory flag.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    [WidgetDefinitionFullName("smartdesign.base.LinkFieldWidget")]
    public class LinkFieldWidgetDefinition : FieldWidgetDefinition, ILinkFieldWidgetDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "searchFilter")]
        public MassDataContextItemProperty SearchFilter { get; set; }

        /// <summary>
        /// A ScriptableProperty&lt;bool&gt; rather than a plain bool like ShowCaption.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "mandatory")]
        public ScriptableProperty<bool> Mandatory { get; set; }
    }
}
