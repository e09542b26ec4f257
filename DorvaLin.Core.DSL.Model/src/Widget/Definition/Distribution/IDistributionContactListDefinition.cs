/*
 * Declares the settings a contact list widget definition carries, combining the list, caption and
 * auto-hiding contracts with its own members; implementers supply the storage, and nothing here
 * checks values or call order.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Distribution
{
    /// <summary>
    /// Has the same members as IDistributionListDefinition, plus a list of actions.
    /// </summary>
    public interface IDistributionContactListDefinition : IListBaseDefinition, ICaptionedItemDefinition, IAutoHidingDefinition
    {
        /// <summary>
        /// This caption, the intent below and the mode together describe the one extra entry.
        /// </summary>
        TranslationProperty ExtendedListEntryCaption { get; set; }

        IntentProperty ExtendedListEntryAction { get; set; }

        ExtendedListEntryMode ExtendedListEntryMode { get; set; }

        int MaxItemsShown { get; set; }

        TranslationProperty EmptyListMessage { get; set; }

        /// <summary>
        /// The whole list can be set, so callers may replace it rather than only add items.
        /// </summary>
        IList<ActionProperty> Actions { get; set; }
    }
}
