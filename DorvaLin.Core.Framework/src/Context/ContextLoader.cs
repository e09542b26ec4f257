/*
 * Builds ordered load stages once in the constructor, then loads them in sequence. Each stage
 * holds the items whose dependencies are all named in earlier stages, and the items in one stage
 * load concurrently. Before a stage loads, each of its items that takes a data object source is
 * attached to its source, which is either a named item or the primary item. Items whose
 * dependencies are never met are logged and left out of every stage, so they are never loaded. For
 * example, with A (no dependencies), B (needs A) and C (needs B), the stages are [A], [B], [C].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.Framework.Context
{
   /// <summary>
   /// Loads all given context items. Some context items may depend on each other.
   /// That means that the dependent context item blocks until the required context item's loading is done.
   /// To prevent infinite blocking, a dependency tree is built which ensures circular and also unsolvable dependencies
   /// may not get frozen waiting on each other.
   /// </summary>
   public class ContextLoader
   {
      private static readonly ILogger Logger = LogManager.Get<ContextLoader>();

      /// <summary>
      /// Keyed by item name; an item's name is found by a reverse search through these pairs.
      /// </summary>
      private readonly IDictionary<string, IContextItem> _contextItems;
      /// <summary>
      /// Filled once, in load order, by BuildDependencyTree.
      /// </summary>
      private readonly List<ContextLoadingStage> _stages = new List<ContextLoadingStage>();
      private readonly IContextItem _primaryContextItem;

      public ContextLoader(IDictionary<string, IContextItem> contextItems, IContextItem primaryContextItem)
      {
         _contextItems = contextItems;
         _primaryContextItem = primaryContextItem;
         BuildDependencyTree();
      }

      private void BuildDependencyTree()
      {
         IContextItem[] itemsToLoad = _contextItems.Values.ToArray();
         var currentLoadedNames = new HashSet<string>();
         do
         {
            // Each pass splits the remaining items into those whose dependencies are met by the
            // names loaded so far and the rest; the rest become the input to the next pass.
            GatherLoadableContextItems(itemsToLoad, out IContextItem[] loadableContextItems, out itemsToLoad, currentLoadedNames);

            // A pass that finds nothing loadable ends the loop. For example, if A needs B and B
            // needs A, neither is ever staged, and both are only logged.
            if (!loadableContextItems.Any())
            {
               if (itemsToLoad.Any())
               {
                  IEnumerable<string> unloadableItemNames = itemsToLoad.Select(GetContextItemName);
                  Logger.Warn($"Context items with unsatisfiable dependencies found: {string.Join(",", unloadableItemNames)}");
               }

               break;
            }

            ContextLoadingStage stage = new ContextLoadingStage(loadableContextItems);
            _stages.Add(stage);
            // Adding these names lets items that depend on this stage qualify on the next pass.
            currentLoadedNames.AddRange(loadableContextItems.Select(GetContextItemName));
         } while (itemsToLoad.Any());
      }

      private string GetContextItemName(IContextItem contextItem)
      {
         // Reverse lookup by reference, scanning every pair; an item not present in the dictionary
         // yields null.
         return _contextItems.FirstOrDefault(contextItemPair => contextItemPair.Value == contextItem).Key;
      }

      private void GatherLoadableContextItems(IEnumerable<IContextItem> contextItems, out IContextItem[] loadableContextItems,
                                              out IContextItem[] unsatisfiedContextItems, ISet<string> alreadyLoadedNames)
      {
         // Groups by the dependency check; a missing true or false key means that side is empty,
         // which the fallbacks below handle.
         var loadableByDependency = contextItems.GroupBy(contextItem => IsDependenciesLoaded(contextItem, alreadyLoadedNames))
                                                .ToDictionary(grouping => grouping.Key, grouping => grouping.ToArray());
         if (!loadableByDependency.TryGetValue(true, out loadableContextItems))
         {
            loadableContextItems = new IContextItem[0];
         }

         if (!loadableByDependency.TryGetValue(false, out unsatisfiedContextItems))
         {
            unsatisfiedContextItems = new IContextItem[0];
         }
      }

      private bool IsDependenciesLoaded(IContextItem contextItem, ISet<string> loadedNames)
      {
         // Items that declare no dependencies qualify for the first stage.
         if (!(contextItem is IContextItemWithDependency withDependency))
         {
            return true;
         }

         // A null dependency list counts as empty, and an empty set is always a subset. A name
         // that is not a key in the dictionary is never loaded, so an item that depends on it
         // never qualifies.
         IEnumerable<string> dependencyNames = withDependency.DependentContextItemNames ?? Enumerable.Empty<string>();
         return loadedNames.IsSupersetOf(dependencyNames);
      }

      /// <summary>
      /// A stage starts only after every item in the previous stage has finished. If any item
      /// fails, the awaited task throws and later stages are not started.
      /// </summary>
      public async Task LoadInitialAsync()
      {
         foreach (ContextLoadingStage loadingStage in _stages)
         {
            // Sources are attached before any item in the stage starts loading.
            SetDataObjectSources(loadingStage.Items);
            await LoadContextItems(loadingStage.Items);
         }
      }

      private void SetDataObjectSources(IEnumerable<IContextItem> contextItemsInStage)
      {
         foreach (IContextItemWithDataObjectSource itemWithRelation in
                  contextItemsInStage.Where(contextItem => contextItem is IContextItemWithDataObjectSource)
                                     .Cast<IContextItemWithDataObjectSource>())
         {
            string dataObjectSourceContextItemName = itemWithRelation.SourceContextItemName;
            IContextItemWithDataObject sourceContextItem;
            // An item that names no source is fed by the primary item.
            if (string.IsNullOrEmpty(dataObjectSourceContextItemName))
            {
               sourceContextItem = _primaryContextItem as IContextItemWithDataObject;
            }
            else
            {
               sourceContextItem = FindContextItem(dataObjectSourceContextItemName) as IContextItemWithDataObject;
            }

            // An unknown source name, or a source that does not hold a data object, is skipped
            // without error.
            if (sourceContextItem != null)
            {
               sourceContextItem.SetSourceForTargetContextItem(itemWithRelation);
            }
         }
      }

      private IContextItem FindContextItem(string contextItemName)
      {
         if (_contextItems.TryGetValue(contextItemName, out IContextItem contextItem))
         {
            return contextItem;
         }

         return null;
      }

      private async Task LoadContextItems(IEnumerable<IContextItem> contextItems)
      {
         // Starts every item at once and completes when all have finished; a failure in any item
         // faults the returned task.
         await Task.WhenAll(contextItems.Select(contextItem => contextItem.LoadInitialAsync()));
      }

      private class ContextLoadingStage
      {
         public IContextItem[] Items { get; }

         public ContextLoadingStage(IContextItem[] contextItemsToLoad)
         {
            Items = contextItemsToLoad;
         }
      }
   }
}
