/*
 * Disposable tree of dependent core data objects, to which objects are added and removed one at a
 * time.
 */
using System;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public interface IDependentObjectTree : IDisposable
    {
        void Add(IDependentCoreDataObject dependentCoreDataObject);
        void Remove(IDependentCoreDataObject dependentCoreDataObject);
    }
}
