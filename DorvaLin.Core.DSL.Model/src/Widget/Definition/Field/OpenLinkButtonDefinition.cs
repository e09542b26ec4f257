/*
 * Describes a button bound by Ref to a field, with style, icon and caption. It also implements
 * IFieldWidgetDefinition.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    [WidgetDefinitionFullName("smartdesign.base.OpenLinkButton")]
    public class OpenLinkButtonDefinition : WidgetDefinition, IOpenLinkButtonDefinition, IFieldWidgetDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "ref")]
        public FieldProperty Ref { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "style")]
        public ButtonStyle Style { get; set; }

        /// <summary>
        /// The public Icon is a CommandIconProperty. That is why the interface's FieldIconProperty
        /// Icon has to be implemented explicitly below.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "icon")]
        public CommandIconProperty Icon { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        // A field widget too (the field factory makes its view model from the referenced field), with no field styling of its own.
        ScriptableProperty<ColorProperty> IFieldWidgetDefinition.Color { get; set; }

        ScriptProperty IFieldWidgetDefinition.Suggestions { get; set; }

        /// <summary>
        /// The explicit members carry no WidgetDefinitionProperty tag and are reachable only
        /// through a cast to their interface. Left alone, they hold null, false or the enum's zero
        /// value.
        /// </summary>
        AutoHideMode IAutoHidingDefinition.AutoHide { get; set; }

        bool IAbstractFieldDefinition.ShowCaption { get; set; }

        FieldIconProperty IAbstractFieldDefinition.Icon { get; set; }

        string IAbstractFieldDefinition.IconName { get; set; }
    }
}
