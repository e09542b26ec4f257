/*
 * Describes a distribution list widget on top of ListBaseDefinition. It has the same
 * extended-entry, item cap, empty-message, caption and auto-hide members as
 * DistributionContactListDefinition, but no list of actions.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Distribution
{
    [WidgetDefinitionFullName("smartdesign.base.DistributionList")]
    public class DistributionListDefinition : ListBaseDefinition, IDistributionListDefinition
    {
        /// <summary>
        /// The three extended-entry members belong together: a caption, an IntentProperty for its
        /// action, and a mode chosen from ExtendedListEntryMode.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "extendedListEntryCaption")]
        public TranslationProperty ExtendedListEntryCaption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "extendedListEntryAction")]
        public IntentProperty ExtendedListEntryAction { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "extendedListEntryMode")]
        public ExtendedListEntryMode ExtendedListEntryMode { get; set; }

        /// <summary>
        /// Left out of a definition, this stays 0.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "maxItemsShown")]
        public int MaxItemsShown { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "emptyListMessage")]
        public TranslationProperty EmptyListMessage { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "autoHide")]
        public AutoHideMode AutoHide { get; set; }
    }
}
