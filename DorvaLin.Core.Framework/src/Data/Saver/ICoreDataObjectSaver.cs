/*
 * Saves a core object and returns the resulting data object; takes an interactive flag and the
 * cancellation source itself, not only a token.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Saver
{
    internal interface ICoreDataObjectSaver
    {
        Task<IDataObject> SaveAsync(ICoreDataObject coreDataObject, bool interactive, CancellationTokenSource cancellationTokenSource);
    }
}
