/*
 * A script object whose contents are enumerated through the IAsyncEnumerable it returns.
 */
using DorvaLin.Core.Framework.Scripting.Data.Context.Items;
using VelreRa.Collection;

namespace DorvaLin.Core.Framework.Scripting.Interop.Iteration
{
    public interface IAsyncIterableScriptObject
    {

        IAsyncEnumerable GetEnumerable();

    }
}
