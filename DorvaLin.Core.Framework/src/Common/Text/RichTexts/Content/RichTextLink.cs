/*
 * Text run that also carries an interaction request. It inherits visibility and plain-text output
 * from RichTextText, so a link with an empty value counts as invisible.
 */
using DorvaLin.Core.Framework.Common.Interaction.Requests;

namespace DorvaLin.Core.Framework.Common.Text.RichTexts.Content
{
    public sealed class RichTextLink : RichTextText
    {
        public InteractionRequest InteractionRequest { get; }

        public RichTextLink(string value, RichTextTextStyle style,
            InteractionRequest interactionRequest) : base(value, style)
        {
            InteractionRequest = interactionRequest;
        }
    }
}
