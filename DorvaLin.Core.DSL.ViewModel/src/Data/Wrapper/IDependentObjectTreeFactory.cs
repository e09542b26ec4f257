/*
 * Asynchronously builds a dependent object tree for a parent core data object and the given
 * dependent object type.
 */
#pragma warning disable CS1591

using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
    public interface IDependentObjectTreeFactory
    {
        Task<IDependentObjectTree> CreateDependentObjectTreeAsync(ICoreDataObject parentCoreDataObject, ObjectType dependentObjectType);
    }
}
