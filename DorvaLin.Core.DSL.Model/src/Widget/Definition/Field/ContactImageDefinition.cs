/*
 * Describes a contact image widget with a list of actions, a caption, and the field-style caption
 * and icon settings.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    [WidgetDefinitionFullName("smartdesign.base.ContactImage")]
    public class ContactImageDefinition : WidgetDefinition, IContactImageDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "actions")]
        public IList<ActionProperty> Actions { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "showCaption")]
        public bool ShowCaption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "icon")]
        public FieldIconProperty Icon { get; set; }

        /// <summary>
        /// Tagged with the same definition name "icon" as Icon. Both members are tied to one key,
        /// one typed as FieldIconProperty and one as string.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "icon")]
        public string IconName { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}
