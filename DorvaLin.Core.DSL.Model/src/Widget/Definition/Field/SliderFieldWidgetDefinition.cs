/*
 * Extends the field widget with slider settings: a colour scheme, optional bounds, optional
 * gradient start and end, a percent switch and a CustomValueAllowed switch.
 */
using System.Runtime.Serialization;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    [WidgetDefinitionFullName("smartdesign.base.SliderFieldWidget")]
    public class SliderFieldWidgetDefinition : FieldWidgetDefinition, ISliderFieldWidgetDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "colorScheme")]
        public SliderFieldColorScheme ColorScheme { get; set; }

        /// <summary>
        /// MinValue, MaxValue and the two gradient points are nullable decimals, so null means not
        /// set and differs from 0.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "minValue")]
        public decimal? MinValue { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "maxValue")]
        public decimal? MaxValue { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "gradientStart")]
        public decimal? GradientStart { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "gradientEnd")]
        public decimal? GradientEnd { get; set; }

        /// <summary>
        /// Plain bool, so it is false when omitted.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "percent")]
        public bool Percent { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "customValueAllowed")]
        public bool CustomValueAllowed { get; set; }
    }
}
