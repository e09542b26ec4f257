/*
 * Immutable request holding a URL string as passed in, with no parsing or validation.
 */
namespace DorvaLin.Core.Framework.Common.Interaction.Requests
{
   public sealed class OpenUrlInteractionRequest : InteractionRequest
   {
      public string Url { get; }

      public OpenUrlInteractionRequest(string url)
      {
         Url = url;
      }
   }
}
