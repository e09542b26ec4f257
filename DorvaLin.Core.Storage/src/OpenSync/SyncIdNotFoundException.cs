/*
 * A not-found exception type whose constructor passes a message and an existing
 * `NotFoundException` to its base.
 */
using LorleRix.Backend.Exceptions;

namespace DorvaLin.Core.Storage.OpenSync
{
    public sealed class SyncIdNotFoundException : NotFoundException
    {
        public SyncIdNotFoundException(string message, NotFoundException notFoundException)
            : base(message, notFoundException)
        {
        }
    }
}
