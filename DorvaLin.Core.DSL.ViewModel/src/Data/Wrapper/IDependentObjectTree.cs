/*
 * Contract for a disposable collection of dependent core data objects that callers add to and
 * remove from.
 */
#pragma warning disable CS1591

using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
    public interface IDependentObjectTree : System.IDisposable
    {
        void AddDependentObject(IDependentCoreDataObject dependentCoreDataObject);

        void RemoveDependentObject(IDependentCoreDataObject dependentCoreDataObject);
    }
}
