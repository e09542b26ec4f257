using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Email
{
    /// <summary>
    /// Repeats the list members of the distribution lists but is not an IListBaseDefinition, only a
    /// captioned item, so code written against IListBaseDefinition does not accept it.
    /// </summary>
    public interface IEmailAttachmentListDefinition : ICaptionedItemDefinition
    {
        TranslationProperty ExtendedListEntryCaption { get; set; }

        IntentProperty ExtendedListEntryAction { get; set; }

        ExtendedListEntryMode ExtendedListEntryMode { get; set; }

        int MaxItemsShown { get; set; }

        TranslationProperty EmptyListMessage { get; set; }

        /// <summary>
        /// If "download attachments independent from email" is enabled, <c>Deferred</c> determines
        /// this widget's behaviour. If <c>Deferred</c> is true, this widget will immediately
        /// synchronize its content. Otherwise, the sync operation is deferred until the user
        /// signals it is time to pull the attachments.
        /// </summary>
        bool Deferred { get; set; }

        /// <summary>
        /// Hides the widget when the underlying content is empty.
        /// </summary>
        bool HideWhenEmpty { get; set; }
    }
}
