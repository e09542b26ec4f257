/*
 * A list widget with a caption and auto-hide. It adds an extended entry made of a caption, an
 * intent action and a mode, a maximum number of items shown, and an empty-list message. The email
 * attachment list definition declares the same extended-entry members.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Distribution
{
    public interface IDistributionListDefinition : IListBaseDefinition, ICaptionedItemDefinition, IAutoHidingDefinition
    {
        TranslationProperty ExtendedListEntryCaption { get; set; }

        IntentProperty ExtendedListEntryAction { get; set; }

        ExtendedListEntryMode ExtendedListEntryMode { get; set; }

        int MaxItemsShown { get; set; }

        TranslationProperty EmptyListMessage { get; set; }
    }
}
