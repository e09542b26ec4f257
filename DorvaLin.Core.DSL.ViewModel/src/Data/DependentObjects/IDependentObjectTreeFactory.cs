/*
 * Asynchronously builds a dependent object tree for a parent core data object and a given
 * dependent object type.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public interface IDependentObjectTreeFactory
    {
        Task<IDependentObjectTree> CreateDependentObjectTreeAsync(ICoreDataObject parentCoreDataObject, ObjectType dependentObjectType);
    }
}
