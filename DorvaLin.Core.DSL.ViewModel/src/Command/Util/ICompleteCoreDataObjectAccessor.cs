/*
 * Asynchronously yields a complete core data object, given a repository an implementation may load
 * it from.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Command.Util
{
    public interface ICompleteCoreDataObjectAccessor
    {
        Task<ICoreDataObject> GetAsync(IDataObjectRepository dataObjectRepository);
    }
}
