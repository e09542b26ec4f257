/*
 * Abstract base for the request types below; it holds no state.
 */
namespace DorvaLin.Core.Framework.Common.Interaction.Requests
{
   public abstract class InteractionRequest
   {
      protected InteractionRequest()
      {
      }
   }
}
