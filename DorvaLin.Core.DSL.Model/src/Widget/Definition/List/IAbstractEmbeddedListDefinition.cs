/*
 * Defines the shared settings of embedded lists: an extra entry with its caption, intent action
 * and show mode, item counts, and an empty-list message with an option to hide the list when
 * empty.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IAbstractEmbeddedListDefinition : IListBaseDefinition, ICaptionedItemDefinition
    {
        TranslationProperty ExtendedListEntryCaption { get; set; }
        IntentProperty ExtendedListEntryAction { get; set; }
        ExtendedListEntryMode ExtendedListEntryMode { get; set; }
        /// <summary>
        /// Both counts are non-nullable ints, so an unset count reads as 0, and no range is
        /// enforced here.
        /// </summary>
        int MaxItemsShown { get; set; }
        int ItemsShownDuringLoad { get; set; }
        TranslationProperty EmptyListMessage { get; set; }
        bool HideWhenEmpty { get; set; }
    }
}
