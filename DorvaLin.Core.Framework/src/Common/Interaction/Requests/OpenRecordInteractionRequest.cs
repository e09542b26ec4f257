/*
 * Immutable request pairing an ObjectTypeName with a GUID, both fixed at construction and exposed
 * through get-only properties.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Common.Interaction.Requests
{
   public sealed class OpenRecordInteractionRequest : InteractionRequest
   {
      public ObjectTypeName ObjectTypeName { get; }
      public GUID Guid { get; }

      public OpenRecordInteractionRequest(ObjectTypeName objectTypeName, GUID guid)
      {
         ObjectTypeName = objectTypeName;
         Guid = guid;
      }
   }
}
