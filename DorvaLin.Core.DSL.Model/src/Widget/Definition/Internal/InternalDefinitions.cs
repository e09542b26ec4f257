using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Internal
{
    /// <summary>
    /// A caption shown as plain text.
    /// </summary>
    public interface ILabelDefinition : IWidgetDefinition, ICaptionedItemDefinition
    {
    }

    [WidgetDefinitionFullName("dorvalin.internal.Label")]
    public class LabelDefinition : WidgetDefinition, ILabelDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }

    /// <summary>
    /// Shows what the paired watch would show.
    /// </summary>
    public interface IWatchSimulatorDefinition : IWidgetDefinition
    {
    }

    [WidgetDefinitionFullName("dorvalin.internal.WatchSimulator")]
    public class WatchSimulatorDefinition : WidgetDefinition, IWatchSimulatorDefinition
    {
    }

    /// <summary>
    /// Selects the quality photos are stored in.
    /// </summary>
    [WidgetDefinitionFullName("dorvalin.internal.ImageQuality")]
    public class ImageQualityDefinition : WidgetDefinition
    {
    }

    /// <summary>
    /// The controls of the address book import.
    /// </summary>
    [WidgetDefinitionFullName("dorvalin.internal.AddressImportControls")]
    public class AddressImportControlsDefinition : WidgetDefinition
    {
    }
}
