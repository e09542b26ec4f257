/*
 * Tracks the dependent-object collection of a source context item's data object and raises
 * ChangeDetected when the source data object is replaced, the collection changes, or fields change
 * on any dependent object. The call order is Initialize (reads source name and object type from
 * the definition), InitializeDependencies (resolves the source and may infer the type),
 * LoadInitialAsync (subscribes), then LoadAsync or LoadDependentDataObjectsAsync, and finally
 * OnUnload, which removes every subscription. Field-change subscriptions are recorded in a list so
 * they can be removed exactly, even after the collection's contents have changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Enumeration;
using DorvaLin.Core.Framework.Data.DependentObjects;

namespace DorvaLin.Core.DSL.ViewModel.Context.Item
{
	public class DependentDataObjectsContextItem : ContextItem, IDependentDataObjectsContextItem
	{
		//------------------------------------------------------------
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

		/// <summary>
		/// Null until InitializeDependencies resolves the reference.
		/// </summary>
		private IContextItemWithDataObject _sourceContextItem;
		private ICoreDependentObjects _dependentObjects;

		/// <summary>
		/// Replaced by a named reference in Initialize when the definition is a
		/// DependentDataObjectsContextItemDefinition.
		/// </summary>
		private ContextItemReference _sourceContextItemReference = ContextItemReference.Primary;
		/// <summary>
		/// Exactly the objects that got a field-change handler, so removal does not depend on the
		/// collection's current contents.
		/// </summary>
		private readonly List<IDependentCoreDataObject> _fieldValueChangeListeningDataObjects = new List<IDependentCoreDataObject>();

		//------------------------------------------------------------
		public ContextItemReferences RequiredContextItemDependencies
		{
			get
			{
				// Before the source is resolved the single source reference is requested;
				// afterwards nothing more is needed.
				return _sourceContextItem == null
					? ContextItemReferences.Single(_sourceContextItemReference)
					: ContextItemReferences.None;
			}
		}

		public ObjectType ObjectType { get; private set; }

		/// <summary>
		/// False when there is no source, no data object, or the data object is not editable.
		/// </summary>
		public bool DependentDataObjectsEditable => _sourceContextItem?.DataObject?.Editable == true;

		//------------------------------------------------------------
		public DependentDataObjectsContextItem(IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
		{
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
		}

		//------------------------------------------------------------
		protected override void Initialize()
		{
			base.Initialize();

			var definition = Definition as DependentDataObjectsContextItemDefinition;
			if (definition != null)
			{
				_sourceContextItemReference = ContextItemReference.CreateNamed(definition.SourceContextItemName);

				ObjectType = definition.ObjectType;
			}
		}

		//------------------------------------------------------------
		public void InitializeDependencies(IContextItemDependencies dependencies)
		{
			IContextItemWithDataObject sourceContextItem;
			if (dependencies.TryGet(_sourceContextItemReference, out sourceContextItem))
			{
				_sourceContextItem = sourceContextItem;

				// A type set by the definition is kept; inference only fills a missing type.
				if (ObjectType == null && sourceContextItem.ObjectType != null)
				{
					ObjectType = ResolveDependentObjectType(sourceContextItem.ObjectType);
				}
			}
		}

		private ObjectType ResolveDependentObjectType(ObjectType parentObjectType)
		{
			// Picks the first definition whose DependentParentType equals the parent type; if none
			// matches, ObjectType stays null and AttachToDependentObjects attaches nothing.
			IObjectTypeDefinition objectTypeDefinition = _objectTypeDefinitionRepository.ObjectTypeDefinitions.FirstOrDefault(objectTypeDefinition1 => objectTypeDefinition1.DependentParentType != null && objectTypeDefinition1.DependentParentType.Equals(parentObjectType));
			return objectTypeDefinition?.ObjectType;
		}

		//------------------------------------------------------------
		protected override Task LoadInitialAsync()
		{
			// The replace handler is attached first so later source replacements re-run
			// AttachToDependentObjects.
			AttachToSourceReplacedEvent();
			AttachToDependentObjects();
			return Task.CompletedTask;
		}

		private void AttachToDependentObjects()
		{
			// Unsubscribing must happen while _dependentObjects still points at the old
			// collection, otherwise its collection handler would never be removed.
			UnregisterFromChanges();

			_dependentObjects = null;
			if (ObjectType == null || _sourceContextItem == null)
			{
				return;
			}

			ICoreDataObject sourceDataObject = _sourceContextItem.DataObject;
			// A missing data object and a missing collection for this type both leave
			// _dependentObjects null.
			if (sourceDataObject == null || !sourceDataObject.DependentObjects.TryGetDependentObjectCollection(ObjectType, out var dependentObjects))
			{
				return;
			}

			_dependentObjects = dependentObjects;
			RegisterToChanges();
		}

		public override async Task LoadAsync()
		{
			if (_dependentObjects != null)
			{
				// Handlers are removed during loading so objects added by the load do not each
				// raise ChangeDetected; the finally block re-subscribes, picking up the loaded
				// objects, even if loading fails.
				UnregisterFromChanges();

				try
				{
					await _dependentObjects.EnsureLoadedAsync();
				}
				finally
				{
					RegisterToChanges();
				}
			}
		}

		//------------------------------------------------------------
		public async Task<IReadOnlyList<IDependentCoreDataObject>> LoadDependentDataObjectsAsync()
		{
			var dependentObjects = _dependentObjects;
			if (dependentObjects == null)
			{
				// Without a collection the result is empty rather than null.
				return Array.Empty<IDependentCoreDataObject>();
			}

			await LoadAsync();
			// _dependentObjects may be replaced or cleared while loading, so the reference
			// captured above is the one used here.
			return dependentObjects.GetObjects(true);
		}

		//------------------------------------------------------------
		public event ContextItemChangeDetectedEventHandler ChangeDetected;

		//------------------------------------------------------------
		private void AttachToSourceReplacedEvent()
		{
			var replaceableSourceContextItem = _sourceContextItem as IContextItemWithReplaceableDataObject;
			if (replaceableSourceContextItem != null)
			{
				replaceableSourceContextItem.DataObjectReplaced += OnSourceDataObjectReplaced;
			}
		}

		private void DetachFromSourceReplacedEvent()
		{
			var replaceableSourceContextItem = _sourceContextItem as IContextItemWithReplaceableDataObject;
			if (replaceableSourceContextItem != null)
			{
				replaceableSourceContextItem.DataObjectReplaced -= OnSourceDataObjectReplaced;
			}
		}

		private void OnSourceDataObjectReplaced(IContextItemWithDataObject contextItem, DataObjectReplacedEventArgs eventArgs)
		{
			// Re-reads the source's new data object, moving all subscriptions to its dependent
			// collection.
			AttachToDependentObjects();
			ChangeDetected?.Invoke(this);
		}

		//------------------------------------------------------------
		private void RegisterToChanges()
		{
			RegisterToDataObjectFieldChanges();
			RegisterToCollectionChanges();
		}

		private void RegisterToDataObjectFieldChanges()
		{
			if (_dependentObjects == null)
			{
				return;
			}

			// capture all dependents and subscribe to field changes on each dependent
			var dependentCoreDataObjects = _dependentObjects.GetObjects(false);
			foreach (var dependentCoreDataObject in dependentCoreDataObjects)
			{
				dependentCoreDataObject.FieldValuesChanged += OnDataObjectFieldValueChanged;
				// Recorded so UnregisterFromDataObjectFieldChanges can detach this exact object
				// later.
				_fieldValueChangeListeningDataObjects.Add(dependentCoreDataObject);
			}
		}

		private void RegisterToCollectionChanges()
		{
			if (_dependentObjects == null)
			{
				return;
			}

			_dependentObjects.CollectionChanged += OnDependentObjectCollectionChanged;
		}

		private void UnregisterFromChanges()
		{
			UnregisterFromDataObjectFieldChanges();
			UnregisterFromCollectionChanges();
		}

		private void UnregisterFromDataObjectFieldChanges()
		{
			// detach from field changed subscriptions (regardless of whether we're subscribed to the underlying data objects collection)
			foreach (var fieldValueChangeListeningDataObject in _fieldValueChangeListeningDataObjects)
			{
				fieldValueChangeListeningDataObject.FieldValuesChanged -= OnDataObjectFieldValueChanged;
			}

			// Clearing keeps a second unregister from detaching again and lets the next register
			// start fresh.
			_fieldValueChangeListeningDataObjects.Clear();
		}

		private void UnregisterFromCollectionChanges()
		{
			if (_dependentObjects == null)
			{
				return;
			}

			_dependentObjects.CollectionChanged -= OnDependentObjectCollectionChanged;
		}

		private void OnDataObjectFieldValueChanged(ICoreDataObject coreDataObject, CoreDataObjectFieldValuesChangedEventArgs eventArgs)
		{
			ChangeDetected?.Invoke(this);
		}

		private void OnDependentObjectCollectionChanged(object sender, EventArgs eventArgs)
		{
			// when a dependent data object is added/removed/changed, the subscribers should recalc against the latest values
			UnregisterFromDataObjectFieldChanges();
			// Rebuilding the subscriptions gives added objects a handler and drops the handler
			// from removed ones.
			RegisterToDataObjectFieldChanges();

			ChangeDetected?.Invoke(this);
		}

		//------------------------------------------------------------
		public ICoreDataObjectEnumerator CreateEnumerator(CoreDataObjectEnumerationOptions options)
		{
			// Enumeration triggers LoadDependentDataObjectsAsync, so objects are loaded on demand
			// when enumerated.
			return new LoaderCoreDataObjectEnumerator(async () => await LoadDependentDataObjectsAsync());
		}

		//------------------------------------------------------------
		protected override void OnUnload()
		{
			// Runs before _dependentObjects is cleared so the collection handler is still
			// removable.
			UnregisterFromChanges();
			DetachFromSourceReplacedEvent();
			_dependentObjects = null;
			base.OnUnload();
		}

	}
}
