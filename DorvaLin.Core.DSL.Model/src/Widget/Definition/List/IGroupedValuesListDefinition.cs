/*
 * Defines a captioned, auto-hiding list over grouped values taken from a data source, with an
 * input field and switches for hiding empty entries and for multiselect.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IGroupedValuesListDefinition : IListBaseDefinition, ICaptionedItemDefinition, IAutoHidingDefinition
    {
        FieldProperty InputField { get; set; }
        bool HideEmptyEntries { get; set; }
        bool ConsiderMultiselect { get; set; }
        GroupedValueProperty DataSource { get; set; }
        /// <summary>
        /// This empty-list message is a plain string, not a TranslationProperty as in the embedded
        /// lists.
        /// </summary>
        string EmptyListMessage { get; set; }
    }
}
