/*
 * Keeps, for one owning data object, the object types the backend reports as dependent on its
 * type, plus a cache holding one dependent-object collection per type name that fills up as
 * collections are asked for. The constructor resolves the dependent types once. Callers then get
 * collections through TryGetDependentObjectCollection or GetDependentObjects, or a single item
 * through GetAsync, which loads the collection before reading from it. When the owning object is
 * refreshed, every cached collection is reset rather than dropped, so instances already handed out
 * stay the ones held in the cache.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using LorleRix.Backend;
using LorleRix.Backend.Services.DependentObjects;
using LorleRix.DomainEntity;


namespace DorvaLin.Core.Framework.Data.Handler.DependentObject
{
   internal class CoreDependentObjectHandler : CoreDataHandlerBase, ICoreDependentObjectHandler
   {
      private readonly IBackend _backend;
      private readonly ICoreDataObjectFactory _coreDataObjectFactory;
      private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
      private readonly IBackendDependentObjectHandler _backendDependentObjectHandler;
      private readonly ICoreDependentObjectSorterRepository _coreDependentObjectSorterRepository;

      /// <summary>
      /// Filled only in Initialize. It is the membership test used by
      /// TryGetDependentObjectCollection and GetAsync, and it leaves out any type name the
      /// definition repository cannot resolve.
      /// </summary>
      private readonly List<ObjectType> _dependentObjectTypes = new List<ObjectType>();
      /// <summary>
      /// Keyed by type name, so two ObjectType instances with the same Name share one collection.
      /// An entry is created on first request and is never removed.
      /// </summary>
      private readonly IDictionary<ObjectTypeName, ICoreDependentObjects> _dependentObjects = new Dictionary<ObjectTypeName, ICoreDependentObjects>();

      public bool HasDependentObjectTypes => _dependentObjectTypes.Any();

      public IEnumerable<ObjectType> DependentObjectTypes => _dependentObjectTypes;
      /// <summary>
      /// ToArray takes a snapshot, so callers can enumerate the result while further collections
      /// are added to the cache.
      /// </summary>
      public IEnumerable<ICoreDependentObjects> DirtyDependentObjectCollections => _dependentObjects.Values.Where(dependentObjects => dependentObjects.Dirty).ToArray();

      public CoreDependentObjectHandler(IBackend backend,
                                        ICoreDataObjectFactory coreDataObjectFactory,
                                        IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                        IBackendDependentObjectHandler backendDependentObjectHandler,
                                        ICoreDependentObjectSorterRepository coreDependentObjectSorterRepository,
                                        ICoreDataObject coreDataObject)
         : base(coreDataObject)
      {
         _backend = backend;
         _coreDataObjectFactory = coreDataObjectFactory;
         _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
         _backendDependentObjectHandler = backendDependentObjectHandler;
         _coreDependentObjectSorterRepository = coreDependentObjectSorterRepository;

         // Runs during construction only, so the list of dependent types is fixed for this
         // handler's lifetime and is not read again on refresh.
         Initialize();
      }

      private void Initialize()
      {
         var dependentTypeNames = _backendDependentObjectHandler.GetDependentTypes(CoreDataObject.ObjectTypeName);

         foreach (var dependentTypeName in dependentTypeNames)
         {
            // Names without a definition are skipped, so HasDependentObjectTypes can be false even
            // when the backend lists dependent type names.
            if (_objectTypeDefinitionRepository.TryGetObjectType(dependentTypeName, out ObjectType objectType))
            {
               _dependentObjectTypes.Add(objectType);
            }
         }
      }

      /// <summary>
      /// Returns false and null for a type that is not in the dependent list. Otherwise it returns
      /// true and the cached collection, creating and caching that collection on the first call
      /// without loading it.
      /// </summary>
      public bool TryGetDependentObjectCollection(ObjectType objectType, out ICoreDependentObjects dependentObjects)
      {
         if (!_dependentObjectTypes.Contains(objectType))
         {
            dependentObjects = null;
            return false;
         }

         if (!_dependentObjects.TryGetValue(objectType.Name, out dependentObjects))
         {
            dependentObjects = new global::DorvaLin.Core.Framework.Data.DependentObjects.CoreDependentObjects(_backend,
                                                                                                              _coreDataObjectFactory,
                                                                                                              _coreDependentObjectSorterRepository,
                                                                                                              CoreDataObject,
                                                                                                              objectType);
            _dependentObjects[objectType.Name] = dependentObjects;
         }
         return true;
      }

      /// <summary>
      /// Unlike TryGetDependentObjectCollection, this does not check the type against the dependent
      /// list: a collection is created and cached under the name of whatever type is passed.
      /// </summary>
      public ICoreDependentObjects GetDependentObjects(ObjectType objectType)
      {
         if (!_dependentObjects.TryGetValue(objectType.Name, out ICoreDependentObjects dependentObjects))
         {
            dependentObjects = new global::DorvaLin.Core.Framework.Data.DependentObjects.CoreDependentObjects(_backend,
                                                                                                              _coreDataObjectFactory,
                                                                                                              _coreDependentObjectSorterRepository,
                                                                                                              CoreDataObject,
                                                                                                              objectType);
            _dependentObjects[objectType.Name] = dependentObjects;
         }
         return dependentObjects;
      }

      public async Task<IDependentCoreDataObject> GetAsync(ObjectType objectType, GUID gguid)
      {
         // The membership check comes first, so an unknown type raises DataUnavailableException
         // and nothing is cached for it through GetDependentObjects.
         if (!_dependentObjectTypes.Contains(objectType))
         {
            throw new DataUnavailableException($"The object type {objectType.Name} is not a dependent type of {CoreDataObject.ObjectType.Name}.");
         }

         var dependentObjects = GetDependentObjects(objectType);
         // The collection is loaded before Get is called, so the lookup by gguid runs against
         // loaded contents.
         await dependentObjects.EnsureLoadedAsync();
         return dependentObjects.Get(gguid);
      }

      protected override void OnRefreshed()
      {
         base.OnRefreshed();

         // Collections are reset, not removed, so instances that callers already hold remain the
         // ones cached here.
         foreach (var dependentObjects in _dependentObjects.Values)
         {
            dependentObjects.Reset();
         }
      }
   }
}
