
/*
 * An interaction request that carries one email address, set at construction.
 */
namespace DorvaLin.Core.Framework.Common.Interaction.Requests
{
    public sealed class SendEmailInteractionRequest : InteractionRequest
    {
        public string Email { get; }
        public SendEmailInteractionRequest(string email)
        {
            Email = email;
        }
    }
}
