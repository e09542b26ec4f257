/*
 * Immutable request holding a phone number string exactly as passed in, with no validation.
 */
namespace DorvaLin.Core.Framework.Common.Interaction.Requests
{
   public sealed class MakePhoneCallInteractionRequest : InteractionRequest
   {
      public string PhoneNumber { get; }

      public MakePhoneCallInteractionRequest(string phoneNumber)
      {
         PhoneNumber = phoneNumber;
      }
   }
}
