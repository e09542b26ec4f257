/*
 * Editable sequence of primary link parents. A parent can be changed by type name, GUID and
 * caption, or from a data object, or removed. The set converts back to read-only form.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.PrimaryLink
{
   public interface IMutableCorePrimaryLinkParents : IEnumerable<ICorePrimaryLinkParent>
   {
      Task ChangeParentAsync(ObjectTypeName parentObjectTypeName, GUID parentGuid, string caption);
      Task ChangeParentAsync(ICoreDataObject coreDataObject);
      void RemoveParent(ICorePrimaryLinkParent parentToRemove);
      ICorePrimaryLinkParents AsReadOnly();
   }
}
