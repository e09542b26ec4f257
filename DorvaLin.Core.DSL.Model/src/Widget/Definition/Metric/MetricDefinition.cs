/*
 * Describes the metric widget: a main value and a reference value, each with its own data source,
 * custom unit and caption, plus colour, refresh mode and auto-hide mode.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Metric
{
    [WidgetDefinitionFullName("smartdesign.base.Metric")]
    public class MetricDefinition : WidgetDefinition, IMetricDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "dataSource")]
        public UngroupedValueProperty DataSource { get; set; }

        /// <summary>
        /// Either a fixed text or a script; ScriptableDorvaLinModelInterfaceConverter writes only
        /// the fixed text and leaves the key out when a script is set.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "customUnit")]
        public ScriptableProperty<string> CustomUnit { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "refresh")]
        public RefreshMode Refresh { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "referenceCaption")]
        public TranslationProperty ReferenceCaption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "referenceDataSource")]
        public UngroupedValueProperty ReferenceDataSource { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "referenceCustomUnit")]
        public ScriptableProperty<string> ReferenceCustomUnit { get; set; }

        /// <summary>
        /// A scriptable colour whose static value is a ColorProperty; text that did not parse gives
        /// the default colour with IsValid false.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "color")]
        public ScriptableProperty<ColorProperty> Color { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "autoHide")]
        public AutoHideMode AutoHide { get; set; }
    }
}
