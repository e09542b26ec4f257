/*
 * Takes a sequence of dependent data objects and returns them as a sequence in the order the
 * sorter chooses.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.DependentObjects
{
    public interface ICoreDependentObjectSorter
    {
        IEnumerable<IDependentCoreDataObject> Sort(IEnumerable<IDependentCoreDataObject> dependentObjects);
    }
}
