/*
 * Describes the dependent objects of a parent data object for one object type. Loading is
 * asynchronous through EnsureLoadedAsync or ReloadAsync, while lookup by GUID, listing, adding and
 * removing are synchronous. Loaded, Editable and Dirty expose the collection's state,
 * CollectionChanged and ObjectUpdated report changes, and Reset is available to clear it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Validation;

namespace DorvaLin.Core.Framework.Data.DependentObjects
{
    public interface ICoreDependentObjects
    {
        ObjectType ObjectType { get; }

        ICoreDataObject Parent { get; }

        bool Loaded { get; }

        bool Editable { get; }

        bool Dirty { get; }

        Task EnsureLoadedAsync();

        Task ReloadAsync();

        IReadOnlyList<IDependentCoreDataObject> GetObjects(bool sorted = false);

        IDependentCoreDataObject Get(GUID gguid);

        void Add(IDependentCoreDataObject dependentCoreDataObject);

        bool Remove(IDependentCoreDataObject dependentCoreDataObject);

        bool RemoveAll(IEnumerable<IDependentCoreDataObject> dependentCoreDataObjects);

        /// <summary>
        /// Internal entry through which a single dependent object is recorded as dirty, separate
        /// from adding or removing it.
        /// </summary>
        internal void MarkDirtyObject(IDependentCoreDataObject dependentCoreDataObject);

        event EventHandler CollectionChanged;

        event EventHandler ObjectUpdated;

        void Reset();
    }
}
