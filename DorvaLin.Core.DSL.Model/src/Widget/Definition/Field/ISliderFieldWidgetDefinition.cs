/*
 * Declares the settings of a slider field widget: an optional numeric range, optional gradient
 * bounds, a color scheme, and flags for percent display and custom values. Newtonsoft reads and
 * writes values typed as this interface through ScriptableDorvaLinModelInterfaceConverter.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface ISliderFieldWidgetDefinition : IFieldWidgetDefinition
    {
        SliderFieldColorScheme ColorScheme { get; set; }
        /// <summary>
        /// The bounds are nullable decimals, so an unset bound stays distinct from 0.
        /// </summary>
        decimal? MinValue { get; set; }
        decimal? MaxValue { get; set; }
        decimal? GradientStart { get; set; }
        decimal? GradientEnd { get; set; }
        bool Percent { get; set; }
        bool CustomValueAllowed { get; set; }
    }

    public enum SliderFieldColorScheme
    {
        /// <summary>
        /// When a member is written by name, it uses its EnumMember text, so renaming the C# member
        /// does not change stored values.
        /// </summary>
        [EnumMember(Value = @"NONE")]
        None,
        [EnumMember(Value = @"RED_TO_GREEN")]
        RedToGreen,
        [EnumMember(Value = @"GREEN_TO_RED")]
        GreenToRed
    }
}
