using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Internal
{
    /// <summary>
    /// Widget definition containing all needed information to describe a Dossier button in the LinkedDossierTable footer
    /// Example definition:
    /// { Caption : "Show Dossier"
    ///     Icon : "command_show_dossier"
    ///     Intent : "dorvalin.internal.ShowDossierTable"}
    ///     Adding a Parameter of KnownParameter.InternalItem to the Intent is equal to the requested ShowDossierTableCommand.TargetObject set as BindingSource
    /// Widget definition containing all needed information to describe the Dossier Header
    /// Example definition:
    /// {
    ///     "Description": "Collects all records that are linked to the record shown in the Record Summary.",
    ///     "Caption": "Dossier",
    ///     "Icon": "command_show_dossier",
    ///     "DefinitionFullName": "dorvalin.internal.DossierHeader"
    /// } 
    /// </summary>

    public interface IDossierButtonDefinition : IWidgetDefinition, ICaptionedItemDefinition
    {
    }

    /// <summary>
    /// Unlike the other definitions here, it has no WidgetDefinitionFullName attribute. Its caption
    /// and intent start with fixed defaults.
    /// </summary>
    public class DossierButtonDefinition : WidgetDefinition, IDossierButtonDefinition
    {
        /// <summary>
        /// Defaults to the localized Strings.DossierCaption. The setter allows replacing it.
        /// </summary>
        public TranslationProperty Caption { get; set; } = new TranslationProperty(Strings.DossierCaption);

        /// <summary>
        /// Defaults to the "dorvalin.internal.ShowDossierTable" intent described in the summary.
        /// </summary>
        public IntentProperty Intent { get; set; } = new IntentProperty("dorvalin.internal.ShowDossierTable");
    }

    /// <summary>
    /// Reuses TitleDefinition unchanged under the dossier header full name.
    /// </summary>
    [WidgetDefinitionFullName("dorvalin.internal.DossierHeader")]
    public class DossierHeaderTitleDefinition : TitleDefinition
    {
    }

    public interface IProgressIndicatorDefinition : IWidgetDefinition
    {
    }

    /// <summary>
    /// Registered as "dorvalin.internal.LoadingDialogPopup" although the type is named
    /// ProgressIndicator.
    /// </summary>
    [WidgetDefinitionFullName("dorvalin.internal.LoadingDialogPopup")]
    public class ProgressIndicatorDefinition : WidgetDefinition, IProgressIndicatorDefinition
    {
        public ProgressIndicatorDefinition() : base()
        {
        }
    }
}
