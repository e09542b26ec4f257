/*
 * Describes an address block widget with a caption and an optional field index.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Internal
{
    [WidgetDefinitionFullName("smartdesign.base.AddressBlock")]
    public class AddressBlockDefinition : WidgetDefinition, IAddressBlockDefinition
    {
        /// <summary>
        /// Nullable, so an unset index stays null and is distinct from index 0.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "fieldIndex")]
        public int? FieldIndex { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}
