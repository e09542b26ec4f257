/*
 * Public data handler contract for dependent objects: it lists the dependent object types, looks
 * up the collection for one type, exposes the dirty collections and loads one dependent object
 * asynchronously by type and GUID.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.DependentObject {
    public interface ICoreDependentObjectHandler : ICoreDataHandler {
        bool HasDependentObjectTypes { get; }
        IEnumerable<ObjectType> DependentObjectTypes { get; }

        bool TryGetDependentObjectCollection(ObjectType objectType, out ICoreDependentObjects dependentObjects);
        IEnumerable<ICoreDependentObjects> DirtyDependentObjectCollections { get; }

        Task<IDependentCoreDataObject> GetAsync(ObjectType objectType, GUID gguid);
    }
}
