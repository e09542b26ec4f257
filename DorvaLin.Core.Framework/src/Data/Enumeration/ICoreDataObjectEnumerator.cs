/*
 * Async cursor over data objects: await MoveNextAsync, then read Current.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Data.Enumeration
{
    public interface ICoreDataObjectEnumerator
    {
        ICoreDataObject Current { get; }

        Task<bool> MoveNextAsync();
    }
}
