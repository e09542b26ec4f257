/*
 * Describes the primary linked parents list: an editable flag, three search filters (address,
 * project, task), a mandatory mode and a caption, each bound to the definition key named in its
 * attribute.
 */
using System.Runtime.Serialization;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Parents
{
    [WidgetDefinitionFullName("smartdesign.base.PrimaryLinkedParentsList")]
    public class PrimaryLinkedParentsListDefinition : WidgetDefinition, IPrimaryLinkedParentsListDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "editable")]
        public bool Editable { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "searchFilterAddress")]
        public MassDataContextItemProperty SearchFilterAddress { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "searchFilterProject")]
        public MassDataContextItemProperty SearchFilterProject { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "searchFilterTask")]
        public MassDataContextItemProperty SearchFilterTask { get; set; }

        /// <summary>
        /// The type argument is nullable, so the static value can be null as well as a
        /// PrimaryLinkedParentsMandatoryMode value; a script may be given instead.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "mandatoryMode")]
        public ScriptableProperty<PrimaryLinkedParentsMandatoryMode?> MandatoryMode { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}
