/*
 * Builds the script-facing view of a form's context. At construction each context item not listed
 * as unsatisfied is wrapped according to its kind, and each unsatisfied name gets a wrapper built
 * without an item. Items whose data object can be replaced are watched. On a replacement the old
 * wrapper is reported removed, a new one is built from the same item and stored under the same
 * name, and the new one is reported added. Dispose detaches those handlers before the base class
 * disposes.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Scripting.Data.Context.Items;
using DorvaLin.Core.Framework.Scripting.Permission;

namespace DorvaLin.Core.Framework.Scripting.Data.Context
{
	public class ScriptFormDataContext : ScriptDataContextBase
	{
		public ScriptFormDataContext(IScriptPermissionOwnerFactory scriptPermissionOwnerFactory, IDefinitionRepository definitionRepository, IContext formContext)
			: base(scriptPermissionOwnerFactory)
		{
			_definitionRepository = definitionRepository;
			_scriptContextItems = new Dictionary<string, IScriptDataContextItem>();
			_contextItemsWithReplaceableDataObject = new Dictionary<string, IContextItemWithReplaceableDataObject>();
			// Copied into a set so that the filter below checks each item's name by hash lookup.
			var unsatisfiedContextItems = new HashSet<string>(formContext.UnsatisfiedContextItemNames);
			SetupContextItems(formContext.GetContextItemsWithNamesOfType<IContextItem>().Where(item => !unsatisfiedContextItems.Contains(item.Key)));
			SetupUnavailableContextItems(unsatisfiedContextItems);
		}

		private void SetupContextItems(IEnumerable<KeyValuePair<string, IContextItem>> contextItems)
		{
			foreach (var contextItemPair in contextItems)
			{
				if (contextItemPair.Value is IContextItemWithReplaceableDataObject contextItemWithDataObject)
				{
					contextItemWithDataObject.DataObjectReplaced += OnDataObjectReplaced;
					// Kept by name so that OnDataObjectReplaced can map a sender back to its name
					// and Dispose can unsubscribe it.
					_contextItemsWithReplaceableDataObject[contextItemPair.Key] = contextItemWithDataObject;
				}
				var scriptContextItem = CreateContextItem(contextItemPair.Key, contextItemPair.Value);
				// Keyed by the wrapper's Name, which is the context item key passed to it, so a
				// later replacement overwrites the same entry.
				_scriptContextItems[scriptContextItem.Name] = scriptContextItem;
			}
		}

		private void SetupUnavailableContextItems(IEnumerable<string> unsatisfiedContextItems)
		{
			foreach (var contextItemName in unsatisfiedContextItems)
			{
				// A null item matches none of the type checks in CreateContextItem, so each of
				// these names becomes an UnavailableScriptDataContextItem.
				var scriptContextItem = CreateContextItem(contextItemName, null);
				_scriptContextItems[scriptContextItem.Name] = scriptContextItem;
			}
		}

		private void OnDataObjectReplaced(IContextItemWithDataObject contextItem, DataObjectReplacedEventArgs eventArgs)
		{
			// Ignores senders that are not replaceable or were not registered during setup.
			if (!(contextItem is IContextItemWithReplaceableDataObject contextItemWithReplaceableDataObject) || !TryGetContextItemName(contextItemWithReplaceableDataObject, out var contextItemName))
			{
				return;
			}
			if (_scriptContextItems.TryGetValue(contextItemName, out var scriptContextItem))
			{
				// Reports the old wrapper before it is overwritten in the dictionary below.
				OnContextItemRemoved(scriptContextItem);
			}
			// Rebuilt from the current state of the same context item; the event arguments are not
			// read.
			var newScriptContextItem = CreateContextItem(contextItemName, contextItem);
			_scriptContextItems[newScriptContextItem.Name] = newScriptContextItem;
			OnContextItemAdded(newScriptContextItem);
		}

		private bool TryGetContextItemName(IContextItemWithReplaceableDataObject contextItem, out string contextItemName)
		{
			// Linear search by reference equality over the registered items, so its cost grows
			// with their count.
			foreach (var contextItemPair in _contextItemsWithReplaceableDataObject)
			{
				if (contextItemPair.Value == contextItem)
				{
					contextItemName = contextItemPair.Key;
					return true;
				}
			}
			contextItemName = null;
			return false;
		}

		private IScriptDataContextItem CreateContextItem(string name, IContextItem contextItem)
		{
			// Checks run in this order, so an item implementing several of these interfaces gets
			// the first matching wrapper. Null or any other kind becomes unavailable.
			if (contextItem is IContextItemWithDataObject contextItemWithDataObject)
			{
				return new CoreDataObjectScriptDataContextItem(ScriptPermissionOwnerFactory, name, contextItemWithDataObject.DataObject);
			}
			if (contextItem is IContextItemWithDataObjectEnumerator contextItemWithDataObjectEnumerator)
			{
				return new CoreDataObjectEnumerableScriptDataContextItem(ScriptPermissionOwnerFactory, _definitionRepository, name, contextItemWithDataObjectEnumerator);
			}
			if (contextItem is IContextItemWithUngroupedAggregation contextItemWithUngroupedAggregation)
			{
				return new UngroupedAggregationScriptDataContextItem(name, contextItemWithUngroupedAggregation);
			}
			if (contextItem is IContextItemWithGroupedAggregation contextItemWithGroupedAggregation)
			{
				return new GroupedAggregationScriptDataContextItem(name, contextItemWithGroupedAggregation);
			}
			return new UnavailableScriptDataContextItem(name);
		}

		protected override IEnumerable<IScriptDataContextItem> GetContextItems()
		{
			return _scriptContextItems.Values;
		}

		public override void Dispose()
		{
			// Only replaceable items were subscribed during setup, so only they are detached here.
			foreach (var contextItem in _contextItemsWithReplaceableDataObject.Values)
			{
				contextItem.DataObjectReplaced -= OnDataObjectReplaced;
			}
			base.Dispose();
		}

		private readonly IDefinitionRepository _definitionRepository;
		private readonly Dictionary<string, IScriptDataContextItem> _scriptContextItems;
		private readonly Dictionary<string, IContextItemWithReplaceableDataObject> _contextItemsWithReplaceableDataObject;
	}
}
