/*
 * Holds a popup button's settings: its style and icon, a caption for the button, a separate
 * caption for the popup, and one nested child definition.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Buttons
{
    [WidgetDefinitionFullName("smartdesign.base.PopupButton")]
    public class PopupButtonDefinition : WidgetDefinition, IPopupButtonDefinition
    {
        /// <summary>
        /// Kept apart from Caption under its own key, so the button and the popup can carry
        /// different texts.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "popupCaption")]
        public TranslationProperty PopupCaption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "style")]
        public ButtonStyle Style { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "icon")]
        public CommandIconProperty Icon { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        /// <summary>
        /// A single definition, not a list. BaseWidgetDefinition, which holds only a Name,
        /// satisfies this type.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "child")]
        public IBaseWidgetDefinition Child { get; set; }
    }
}
