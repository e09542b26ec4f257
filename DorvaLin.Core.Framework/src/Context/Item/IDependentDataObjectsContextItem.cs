/*
 * Declares an item with an object type and data object enumerators. It also loads dependent data
 * objects asynchronously and reports whether they are editable.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IDependentDataObjectsContextItem : IContextItemWithObjectType, IContextItemWithDataObjectEnumerator
    {
        bool DependentDataObjectsEditable { get; }

        Task<IReadOnlyList<IDependentCoreDataObject>> LoadDependentDataObjectsAsync();
    }
}
