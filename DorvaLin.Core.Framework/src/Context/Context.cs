using VelreRa.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Context.Processor;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.QueryFilter;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.Framework.Context
{
    /// <summary>
    /// The heart of the BO architecture. Encapsulates all context items into a single entity that provides access with important features like dependency management, etc.
    /// </summary>
    internal class Context : IContext, IParentContextReference, IContextItemDependencies
    {
        private static readonly ILogger Logger = LogManager.Get<Context>();

        /// <summary>
        /// This is evaluated lazily from the entry list on each access, so entries with duplicate
        /// names can yield more than one item.
        /// </summary>
        private IEnumerable<IContextItem> ValidContextItems => _contextEntries.Select(contextEntry => contextEntry.Item)
            .Where(contextItem => contextItem != null);

        /// <summary>
        /// Flag indicating whether the context contains at least one item.
        /// </summary>
        public bool Any => ValidContextItems.Any();

        /// <summary>
        /// Gets the names of the context items for which no context items are available and indicates that the data is expected to be set from external.
        /// </summary>
        public IEnumerable<string> UnsatisfiedContextItemNames => _contextEntries.Where(entry => entry.Item == null).Select(entry => entry.Name);

        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IPermissionOwnerRepository _permissionOwnerRepository;
        private readonly IQueryFilterFactory _queryFilterFactory;
        private readonly string _primaryItemName;
        private readonly IList<ContextEntry> _contextEntries = new List<ContextEntry>();
        private readonly Dictionary<string, IContextItem> _contextItemsByName = new Dictionary<string, IContextItem>(StringComparer.OrdinalIgnoreCase);
        private readonly List<ContextDependencyStage> _dependencyStages = new List<ContextDependencyStage>();
        private readonly ISet<string> _allowedDependencyContextItemNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public IProgressTracker ProgressTracker { get; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="objectTypeDefinitionRepository">A repository for providing definition of business object types.</param>
        /// <param name="permissionOwnerRepository">A repository for providing access to <see cref="IPermissionOwner"/> instances.</param>
        /// <param name="queryFilterFactory">A factory for creating <see cref="QueryFilter"/> instances.</param>
        /// <param name="contextEntries">A list of <see cref="ContextEntry"/> instances that are to be contained in the context.</param>
        /// <param name="progressTracker">Optional tracker for tracking initial loading progress.</param>
        public Context(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IPermissionOwnerRepository permissionOwnerRepository, IQueryFilterFactory queryFilterFactory,
            IEnumerable<ContextEntry> contextEntries, IProgressTracker progressTracker = null)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _permissionOwnerRepository = permissionOwnerRepository;
            _queryFilterFactory = queryFilterFactory;

            // Without a tracker, AddEntry could not register sub-trackers, so a default one is
            // created.
            ProgressTracker = progressTracker ?? new ProgressTracker();

            // A null list yields an empty context rather than an exception.
            Populate(contextEntries ?? Enumerable.Empty<ContextEntry>());

            // This must run after Populate because it reads the populated entries, and before
            // InitializeDependencies because primary references resolve through it. The first
            // flagged entry with a name wins, even when its item is null.
            _primaryItemName = _contextEntries.FirstOrDefault(entry => entry.Primary && !string.IsNullOrEmpty(entry.Name))?.Name;

            InitializeDependencies();
        }

        /// <summary>
        /// Returns the name of the primary context item.
        /// </summary>
        /// <param name="primaryContextItemName">The name of the primary <see cref="IContextItem"/>.</param>
        /// <returns>True in case the name of the primary <see cref="IContextItem"/> could be determined, else false.</returns>
        public bool TryGetPrimaryName(out string primaryContextItemName)
        {
            primaryContextItemName = _primaryItemName;
            return !string.IsNullOrEmpty(primaryContextItemName);
        }

        /// <summary>
        /// Returns the context item with given name. In case context item name is null or empty, the primary context item is returned.
        /// </summary>
        /// <typeparam name="TContextItem">The type of the context item.</typeparam>
        /// <param name="contextItemName">The name of the context item (optional).</param>
        /// <param name="contextItem">The context item.</param>
        /// <returns>True in case context item was found, else false.</returns>
        public bool TryGetItemOrPrimary<TContextItem>(string contextItemName, out TContextItem contextItem) where TContextItem: class, IContextItem
        {
            // An empty name means the primary item. TryGet, by contrast, returns false for an
            // empty name.
            if (string.IsNullOrEmpty(contextItemName))
            {
                return TryGetPrimary(out contextItem);
            }

            contextItem = GetItemByNameOrDefault(contextItemName) as TContextItem;
            return contextItem != null;
        }

        /// <summary>
        /// Gets the primary context item.
        /// </summary>
        /// <typeparam name="TContextItem">The type of the context item.</typeparam>
        /// <param name="primaryContextItem">The primary context item.</param>
        /// <returns>True in case context item was found, else false.</returns>
        public bool TryGetPrimary<TContextItem>(out TContextItem primaryContextItem) where TContextItem: class, IContextItem
        {
            // If there is no primary name, the lookup gets null and this returns false.
            primaryContextItem = GetItemByNameOrDefault(_primaryItemName) as TContextItem;
            return primaryContextItem != null;
        }

        /// <summary>
        /// Returns the context item with given name or registered for given business object type.
        /// </summary>
        /// <typeparam name="TContextItem">The type of the context item.</typeparam>
        /// <param name="contextItemName">The name of the context item.</param>
        /// <param name="contextItem">The context item.</param>
        /// <returns>True in case context item was found, else false.</returns>
        public bool TryGet<TContextItem>(string contextItemName, out TContextItem contextItem) where TContextItem : class, IContextItem
        {
            contextItem = GetItemByNameOrDefault(contextItemName) as TContextItem;
            return contextItem != null;
        }

        /// <summary>
        /// Returns an enumerator over all context items of the given type <typeparam name="T"/>.
        /// </summary>
        /// <typeparam name="T">The type of the context item.</typeparam>
        /// <returns>Enumerator of all context items of the given type <typeparam name="T"/>.</returns>
        public IEnumerable<T> GetContextItemsOfType<T>() where T:class, IContextItem
        {
            return ValidContextItems.Where(contextItem => contextItem is T).Cast<T>();
        }

        /// <summary>
        /// Returns an enumerator over tuples of names and associated context item instances.
        /// </summary>
        /// <typeparam name="T">The type of the context items.</typeparam>
        /// <returns>An enumerator over tuples of names and associated context item instances.</returns>
        public IEnumerable<KeyValuePair<string, T>> GetContextItemsWithNamesOfType<T>() where T:class, IContextItem
        {
            // This reads the name map, so for a duplicate name only the later item is returned.
            // GetContextItemsOfType reads the entry list instead.
            return _contextItemsByName.Where(itemPair => itemPair.Value is T)
                .Select(itemPair => new KeyValuePair<string, T>(itemPair.Key, itemPair.Value as T));
        }

        /// <summary>
        /// Returns an enumerator for <see cref="Context"/> (KeyValuePairs of context item names and instances).
        /// </summary>
        /// <returns>Enumerator over all context items.</returns>
        public IEnumerator<KeyValuePair<string, IContextItem>> GetEnumerator()
        {
            return _contextItemsByName.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Initializes context item dependencies.
        /// </summary>
        private void InitializeDependencies()
        {
            CreateDependencyStages();

            foreach (var dependencyStage in _dependencyStages)
            {
                foreach (var contextEntry in dependencyStage.Entries)
                {
                    // must store the values - otherwise dependencies get visible and accessible in InitializeDependencies()
                    if ((contextEntry.Item is IContextItemWithDependency contextItem) &&
                        (contextItem.RequiredContextItemDependencies is ContextItemReferences dependencies) && 
                        (dependencies.Count > 0))
                    {
                        // This replaces the allowed set with exactly this item's declared
                        // dependencies, so IContextItemDependencies.TryGet during the next call
                        // only reveals what the item declared. After the loop, the last
                        // initialized item's set stays allowed.
                        AllowDependencyContextItemReferences(dependencies);
                        contextItem.InitializeDependencies(this);
                    }
                }
            }            
        }

        /// <summary>
        /// Adds an context entry - the item will be anchored to this instance and is managed by this instance - it is also added to the type map.
        /// </summary>
        /// <param name="contextEntry">The entry to add.</param>
        private void AddEntry(ContextEntry contextEntry)
        {
            // Entries without a name are dropped entirely, so they are not even listed in
            // UnsatisfiedContextItemNames.
            if (string.IsNullOrEmpty(contextEntry.Name))
            {
                return;
            }

            // A duplicate name (compared case-insensitively in the dictionary) keeps both entries
            // in the list, but the dictionary holds only the later item. Both items are still
            // attached and tracked.
            _contextEntries.Add(contextEntry);
            if (contextEntry.Item != null)
            {
                _contextItemsByName[contextEntry.Name] = contextEntry.Item;

                contextEntry.Item.AttachToContext(this);

                // Each item's tracker is nested under the context tracker, so initial loading
                // progress aggregates across items.
                ProgressTracker.RegisterSubTracker(contextEntry.Item.ProgressTracker);
            }
        }

        /// <summary>
        /// Returns a context item by its name. In case name is null or empty, null is returned.
        /// </summary>
        /// <param name="contextItemName">The name of the context item.</param>
        /// <returns>The context item without checking the type.</returns>
        private IContextItem GetItemByNameOrDefault(string contextItemName)
        {
            // This guard is needed because Dictionary throws on a null key.
            if (string.IsNullOrEmpty(contextItemName) || !_contextItemsByName.TryGetValue(contextItemName, out var contextItem))
            {
                return null;
            }
            return contextItem;
        }

        /// <summary>
        /// Polulates the context with multiple items.
        /// </summary>
        /// <param name="contextEntries">The context entries.</param>
        private void Populate(IEnumerable<ContextEntry> contextEntries)
        {
            foreach (var contextEntry in contextEntries)
            {
                AddEntry(contextEntry);
            }
        }

        /// <summary>
        /// Creates an enumerable of (dependency) stages where each stage contains all context items that can be initialized by having access to all context items up to the context item of the according (previous) stage.
        /// </summary>
        /// <remarks>This algorithm could be further optimized.</remarks>
        private void CreateDependencyStages()
        {
            // stage with the context items without dependencies
            var remainingContextEntries = _contextEntries.Where(contextEntry => contextEntry.Item != null).ToList();
            // Names are added here only after their entry lands in a stage, so a dependency on an
            // entry with no item, an unknown name or a cycle never resolves. Example: A has no
            // dependencies, B needs A, C needs B, D needs E and E needs D; the stages are [A],
            // [B], [C], and D and E end up in the warning.
            var assignedContextItemNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            while (remainingContextEntries.Any())
            {
                var nextDependencyStage = CreateNextDependencyStage(remainingContextEntries, assignedContextItemNames);
                // An empty stage means that no remaining entry can make progress, so the loop
                // would never end without this exit.
                if (nextDependencyStage.Entries.Any())
                {
                    _dependencyStages.Add(nextDependencyStage);
                    foreach (var contextEntry in nextDependencyStage.Entries)
                    {
                        assignedContextItemNames.Add(contextEntry.Name);
                        remainingContextEntries.Remove(contextEntry);
                    }
                }
                else
                {
                    if (remainingContextEntries.Any())
                    {
                        var itemsWithInvalidInitialization = remainingContextEntries.Select(entry => entry.Name);
                        Logger.Warn("Context items with invalid dependencies found: " + string.Join(",", itemsWithInvalidInitialization));
                    }
                    // Entries left over here are never put in a stage, so they never get
                    // InitializeDependencies or LoadInitialAsync calls. They stay in the context
                    // and are still reloaded, checked for changes, aborted and detached.
                    return;
                }
            }
        }

        /// <summary>
        /// Creates the next dependency stage - all context entry items are added to this stage, that can be initialized by accessing all preceding items.
        /// </summary>
        /// <param name="remainingContextEntries">The remaining entries that are not added to any previous stages.</param>
        /// <param name="assignedContextItemNames">The names of all previously added context entry items.</param>
        /// <returns></returns>
        private ContextDependencyStage CreateNextDependencyStage(IReadOnlyCollection<ContextEntry> remainingContextEntries, ISet<string> assignedContextItemNames)
        {
            var nextDependencyStage = new List<ContextEntry>();
            foreach (var contextEntry in remainingContextEntries)
            {
                if (AreDependenciesLoaded(contextEntry.Item, assignedContextItemNames))
                {
                    nextDependencyStage.Add(contextEntry);
                }
            }
            return new ContextDependencyStage(nextDependencyStage);
        }

        /// <summary>
        /// Indicates whether all dependencies of the context item are loaded.
        /// </summary>
        /// <param name="contextItem">The context item to check.</param>
        /// <param name="assignedContextItemNames">The names of all context entry items that can be assigned.</param>
        /// <returns>True in case the context item does not have any dependencies or all of its dependencies are loaded, else false.</returns>
        private bool AreDependenciesLoaded(IContextItem contextItem, ISet<string> assignedContextItemNames)
        {
            var dependentContextItem = contextItem as IContextItemWithDependency;
            var dependencies = dependentContextItem?.RequiredContextItemDependencies;
            if ((dependencies == null) || (dependencies.Count == 0))
            {
                return true;
            }

            foreach (var dependency in dependencies)
            {
                // in case the dependency is not even added yet, we are definitely not able to retrieve it
                if (!assignedContextItemNames.Contains(GetDependencyContextItemName(dependency)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds the given dependency context item references to the allowed ones.
        /// </summary>
        /// <param name="dependencies">The dependencies to allow.</param>
        private void AllowDependencyContextItemReferences(ContextItemReferences dependencies)
        {
            // The set is cleared rather than merged so that one item cannot reach another item's
            // dependencies.
            _allowedDependencyContextItemNames.Clear();
            foreach (var dependency in dependencies)
            {
                var name = GetDependencyContextItemName(dependency);
                if (!string.IsNullOrEmpty(name))
                {
                    _allowedDependencyContextItemNames.Add(name);
                }
            }
        }

        /// <summary>
        /// Retrieves the name of the context item that is dependent on the given dependency.
        /// </summary>
        /// <param name="contextItemReference">The dependency.</param>
        /// <returns>The (primary) name of the context item that is dependent on it.</returns>
        private string GetDependencyContextItemName(ContextItemReference contextItemReference)
        {
            // A primary reference follows whichever entry was picked as primary. If none was
            // picked, the result is null, which never matches an assigned or allowed name.
            return contextItemReference.IsPrimary ? _primaryItemName : contextItemReference.Name;
        }

        bool IContextItemDependencies.TryGet<TContextItem>(ContextItemReference contextItemReference, out TContextItem contextItem)
        {
            var name = GetDependencyContextItemName(contextItemReference);
            contextItem = null;
            // Both checks are needed. The name must be declared by the item currently initializing
            // and must also map to an item of the requested type. A primary reference with no
            // primary has a null name and yields false.
            return _allowedDependencyContextItemNames.Contains(name) && TryGet(name, out contextItem);
        }

        private class ContextDependencyStage
        {
            public IReadOnlyCollection<ContextEntry> Entries { get; }

            public ContextDependencyStage(IReadOnlyCollection<ContextEntry> contextEntries)
            {
                Entries = contextEntries;
            }
        }

        /// <summary>
        /// Loads the initial data and availability state for all managed context items.
        /// </summary>
        /// <returns>An async task for the operation.</returns>
        public async Task LoadInitialAsync()
        {
            // Loading is sequential and in stage order, so every dependency finishes loading
            // before its dependents start.
            foreach (var dependencyStage in _dependencyStages)
            {
                foreach (var contextEntry in dependencyStage.Entries)
                {
                    await contextEntry.Item.LoadInitialAsync(this);
                }
            }
        }

        /// <summary>
        /// Utility method that prompts context items to check for external changes.
        /// </summary>
        public async Task CheckForChangesAsync()
        {
            // ToList forces every check to start before WhenAll waits, so they run concurrently.
            await Task.WhenAll(
                GetContextItemsOfType<IContextItemWithManualChangeDetection>()
                    .Select(contextItem => contextItem.CheckForChangesAsync())
                    .ToList()
            );
        }

        /// <summary>
        /// Reloads the data for all managed context items.
        /// </summary>
        /// <returns>An async task for the operation.</returns>
        public async Task ReloadAsync()
        {
            // Unlike initial loading, reloads run concurrently with no dependency ordering. ToList
            // starts every task before waiting.
            await Task.WhenAll(
                ValidContextItems.Select(contextItem => contextItem.ReloadAsync()).ToList()
            );
        }

        /// <summary>
        /// Abort the loading of all context items.
        /// </summary>
        public void AbortLoading()
        {
            foreach (var contextItem in ValidContextItems)
            {
                contextItem.AbortLoading();
            }
        }

        /// <summary>
        /// Retrieves the import source context item for the given context item, or null in case nothing is defined.
        /// </summary>
        /// <param name="contextItem">The context item to check.</param>
        /// <returns>The import source context item, or null in case nothing is defined.</returns>
        public IContextItem GetImportSource(IContextItem contextItem)
        {
            // Entries are matched by reference, and the first matching entry wins.
            return contextItem == null ? null : _contextEntries.FirstOrDefault(entry => entry.Item == contextItem)?.ImportSourceContextItem;
        }

        /// <summary>
        /// Creates a query processor for the given query and object type definition, and initializes the processor with all context items evaluators.
        /// </summary>
        /// <param name="query">The query instance that retrieves the data items.</param>
        /// <param name="objectTypeDefinition">The definition of the object type to query.</param>
        /// <returns>A query processor for the given query and describing boundary conditions.</returns>
        public IQueryProcessor CreateQueryProcessor(Query query, IObjectTypeDefinition objectTypeDefinition)
        {
            return new QueryProcessor(_objectTypeDefinitionRepository, _permissionOwnerRepository, _queryFilterFactory, this, query, objectTypeDefinition);
        }

        /// <summary>
        /// Called when the context gets unloaded.
        /// </summary>
        public void OnUnload()
        {
            // The tracker is unloaded before items are detached.
            ProgressTracker.OnUnload();

            foreach (var contextItem in ValidContextItems)
            {
                contextItem.DetachFromContext(this);
            }
        }
    }
}
