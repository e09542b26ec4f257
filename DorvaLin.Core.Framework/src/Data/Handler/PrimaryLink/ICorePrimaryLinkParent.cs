/*
 * One primary link parent, identified by object type and GUID, with a caption.
 */
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.PrimaryLink
{
   public interface ICorePrimaryLinkParent
   {
      ObjectType ObjectType { get; }
      GUID Guid { get; }
      string Caption { get; }
   }
}
