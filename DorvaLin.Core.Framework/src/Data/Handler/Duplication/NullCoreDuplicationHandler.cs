/*
 * Implements the duplication handler with no behaviour: both flags are always false,
 * DuplicateAsync and CommitAsync throw CoreDataObjectDuplicationException directly rather than
 * returning a faulted task, and MarkAsDuplicate does nothing, so IsDuplicate cannot change.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.Duplication
{
   internal class NullCoreDuplicationHandler : NullCoreDataHandlerBase, ICoreDuplicationHandler
   {
      public bool IsDuplicatable => false;
      public bool IsDuplicate => false;

      public Task<ICoreDataObject> DuplicateAsync(bool duplicatePermissions, bool duplicateLinks, CancellationToken cancellationToken = default)
      {
         throw new CoreDataObjectDuplicationException(string.Empty);
      }

      public Task<CoreDataObjectTag> CommitAsync(CancellationToken cancellationToken = default)
      {
         throw new CoreDataObjectDuplicationException(string.Empty);
      }

      void ICoreDuplicationHandler.MarkAsDuplicate()
      {
      }
   }
}
