/*
 * Resolves the data object that is a parent of another context item's data object in a hierarchy.
 * InitializeSource takes the hierarchy from the source item's data object, named by the
 * definition's link attribute or by a provider default. GetGuidAsync reads that hierarchy's
 * parents and picks one of this item's object type. CreateCoreDataObjectReferenceAsync wraps that
 * guid in a reference that loads through the repository. While _sourceHierarchy is null, guid
 * lookup returns null and listener registration does nothing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Hierarchy;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Data.Hierarchy;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Context.Item
{
  public class ParentDataObjectContextItem : SecondaryDataObjectContextItemBase
  {
    private static readonly ILogger Logger = LogManager.Get<SecondaryDataObjectContextItemBase>();

    private readonly IDataObjectRepository _dataObjectRepository;
    private readonly ISpecialHierarchyProvider _specialHierarchyProvider;

    private ICoreHierarchy _sourceHierarchy;

    /// <summary>
    /// Narrows the base definition to this item's definition type; the cast throws if the base
    /// holds a different, non-null definition type.
    /// </summary>
    private new ParentDataObjectContextItemDefinition Definition
    {
      get { return (ParentDataObjectContextItemDefinition)base.Definition; }
    }

    protected override string SourceContextItemName
    {
      get { return Definition.SourceContextItemName; }
    }

    public override DorvaLin.Core.DSL.Model.Data.ObjectType ObjectType
    {
      get { return Definition.ObjectType; }
    }

    public ParentDataObjectContextItem(IDataObjectRepository dataObjectRepository, ISpecialHierarchyProvider specialHierarchyProvider, IProgressTracker progressTracker = null)
      : base(progressTracker)
    {
      _dataObjectRepository = dataObjectRepository;
      _specialHierarchyProvider = specialHierarchyProvider;
    }

    protected override void InitializeSource()
    {
      // Cached once here and read by GetGuidAsync and by both listener methods.
      _sourceHierarchy = GetSourceHierarchy();
    }

    /// <summary>
    /// Null comes back in three cases: the source item or its data object is missing, no hierarchy
    /// id is found, or the object lacks that hierarchy, which is also logged as an error.
    /// </summary>
    private ICoreHierarchy GetSourceHierarchy()
    {
      ICoreDataObject sourceDataObject = SourceContextItem?.DataObject;
      if (sourceDataObject == null)
      {
        return null;
      }

      // The link attribute names the hierarchy to walk; null or empty falls back to the provider's
      // default id.
      string parentHierarchyId = Definition.LinkAttribute;
      if (string.IsNullOrEmpty(parentHierarchyId))
      {
        parentHierarchyId = _specialHierarchyProvider.ParentContextItemDefaultHierarchyId;
      }
      if (string.IsNullOrEmpty(parentHierarchyId))
      {
        return null;
      }

      ICoreHierarchy sourceHierarchy;
      if (!sourceDataObject.Hierarchies.TryGetHierarchy(parentHierarchyId, out sourceHierarchy))
      {
        Logger.Error("Parent hierarchy " + parentHierarchyId + " is not valid.");
        return null;
      }

      return sourceHierarchy;
    }

    protected override async Task<CoreDataObjectReference> CreateCoreDataObjectReferenceAsync()
    {
      // A null guid means no matching parent, so no reference is built.
      var guid = await GetGuidAsync();
      if (guid == null)
      {
        return null;
      }

      // Loads are not tagged as recently used, may come from cache, and report state changes and
      // refreshes back to this item.
      var dataLoadingOptions = new DataLoadingOptions().WithTagAsRecentlyUsed(false)
                                                       .WithCachedLoading(true)
                                                       .WithStateChangeListener(this)
                                                       .WithRefreshListener(this);

      // The local function captures dataLoadingOptions, so every later load through the reference
      // uses the same options.
      Task<ICoreDataObject> Loader(DorvaLin.Core.DSL.Model.Data.ObjectType objectType, GUID g)
      {
        return _dataObjectRepository.GetAsync(objectType, g, dataLoadingOptions);
      }

      return new CoreDataObjectReference(Loader, ObjectType, guid);
    }

    protected override async Task<GUID> GetGuidAsync()
    {
      if (_sourceHierarchy == null)
      {
        return null;
      }

      ICoreHierarchicalParents parents = await _sourceHierarchy.GetParentsAsync();
      ICoreHierarchicalParent parent = FindRelevantParent(parents);
      GUID guid = parent?.Guid;
      return guid;
    }

    private ICoreHierarchicalParent FindRelevantParent(ICoreHierarchicalParents parents)
    {
      // With a level set, only the parent at that index counts, and only if its type matches. For
      // example, level 1 with three parents checks parents[1], while level -1 or 3 yields null.
      if (Definition.Level.HasValue)

      {
        int level = Definition.Level.Value;
        ICoreHierarchicalParent parent = level >= 0 && level < parents.Count ? parents[level] : null;
        if (parent != null && !parent.ObjectType.Equals(ObjectType))
        {
          parent = null;
        }

        return parent;
      }

      // Without a level, the first parent of matching type in list order wins.
      return parents.FirstOrDefault(parent => parent.ObjectType.Equals(ObjectType));
    }

    protected override void RegisterChangeListener()
    {
      // The guard skips the event when no hierarchy was resolved; unregistering uses the same
      // guard, so the two calls stay paired.
      if (_sourceHierarchy != null)
      {
        _sourceHierarchy.ParentsChanged += OnSourceParentsChanged;
      }
    }

    protected override void UnregisterChangeListener()
    {
      if (_sourceHierarchy != null)
      {
        _sourceHierarchy.ParentsChanged -= OnSourceParentsChanged;
      }
    }

    private void OnSourceParentsChanged(object sender, CoreHierarchicalParentsChangedEventArgs eventArgs)
    {
      // Checks the event's new parents, not a fresh fetch. No match counts as removal; otherwise
      // the async change handler runs through the event's deferral.
      if (FindRelevantParent(eventArgs.NewParents) == null)
      {
        HandleDataObjectRemoved();
      }
      else
      {
        eventArgs.ExecuteDeferral(HandleDataObjectChangedAsync);
      }
    }
  }
}
