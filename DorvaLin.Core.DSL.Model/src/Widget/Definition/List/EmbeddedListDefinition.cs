/*
 * Describes an embedded list with its data source, caption and actions, plus limits on how many
 * items show during and after load. It also has an empty-list message with a hide-when-empty
 * switch, and an extended list entry with a caption, an intent and a mode. It extends
 * ListBaseDefinition, so it also carries the virtual EntryAction. BirthdayListDefinition and
 * CockpitEmbeddedListDefinition build on it.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    [WidgetDefinitionFullName("smartdesign.base.EmbeddedList")]
    public class EmbeddedListDefinition : ListBaseDefinition, IEmbeddedListDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "actions")]
        public IList<ActionProperty> Actions { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "extendedListEntryCaption")]
        public TranslationProperty ExtendedListEntryCaption { get; set; }

        /// <summary>
        /// An IntentProperty, unlike the ActionProperty type used for the entry action and the
        /// actions list.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "extendedListEntryAction")]
        public IntentProperty ExtendedListEntryAction { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "extendedListEntryMode")]
        public ExtendedListEntryMode ExtendedListEntryMode { get; set; }

        /// <summary>
        /// Reads 0 unless set; CockpitEmbeddedListDefinition sets it to 10 in its constructor, and
        /// a later assignment can still replace that value.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "maxItemsShown")]
        public int MaxItemsShown { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "itemsShownDuringLoad")]
        public int ItemsShownDuringLoad { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "emptyListMessage")]
        public TranslationProperty EmptyListMessage { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "hideWhenEmpty")]
        public bool HideWhenEmpty { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "dataSource")]
        public MassDataContextItemProperty DataSource { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "autoHide")]
        public AutoHideMode AutoHide { get; set; }
    }
}
