/*
 * Returns the dependent object sorter to use for an object type.
 */
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.DependentObjects
{
    public interface ICoreDependentObjectSorterRepository
    {
        ICoreDependentObjectSorter Get(ObjectType objectType);
    }
}
