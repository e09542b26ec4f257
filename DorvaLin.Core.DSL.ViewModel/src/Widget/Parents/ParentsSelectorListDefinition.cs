using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents
{
    /// <summary>
    /// Contains all information about a parents list widget that is used to select a parent, not a read list.
    /// </summary>
    /// <remarks>
    /// This list is defined as content in an <see cref="IPrimaryLinkedParentsListDefinition"/>,
    /// not in a main tag as normal list.
    /// </remarks>
    public class ParentsSelectorListDefinition : ListBaseDefinition, IMassDataViewerDefinition, ICaptionedItemDefinition, IBaseWidgetDefinition
    {
        /// <summary>
        /// Defines the caption of the widget
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; } = new TranslationProperty(string.Empty);

        /// <summary>
        /// Defines which mass data should be use as datasource.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "datasource")]
        public MassDataContextItemProperty DataSource { get; set; } = new MassDataContextItemProperty(string.Empty);
    }
}
