/*
 * Defines an auto-hiding metric over an ungrouped value source, with a scriptable unit and a
 * refresh mode.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Metric
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IMetricDefinition : IAbstractMetricDefinition, IAutoHidingDefinition
    {
        UngroupedValueProperty DataSource { get; set; }
        ScriptableProperty<string> CustomUnit { get; set; }
        RefreshMode Refresh { get; set; }
        /// <summary>
        /// The three Reference members repeat DataSource and CustomUnit for a second value and add
        /// its own caption.
        /// </summary>
        TranslationProperty ReferenceCaption { get; set; }
        UngroupedValueProperty ReferenceDataSource { get; set; }
        ScriptableProperty<string> ReferenceCustomUnit { get; set; }
    }
}
