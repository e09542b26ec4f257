/*
 * Builds core data objects around raw data objects: plain or partial wrappers, partial wrappers
 * that delegate source fields to a separate link-source object, new and cloned editing copies,
 * dependents tied to a parent, and mass-data lists. Every construction path goes through
 * GetCoreDataObjectCreationParameters, which resolves the object type definition and builds the
 * listener collection. The type definition comes from the given type, else from the data object's
 * type name, with a fallback definition when the repository has none. Editing variants wrap the
 * data in a SavingDataObject, and that wrapper is what tells the listener factory the object is
 * being edited. The constructor builds one part factory, shared by every object created here,
 * whose handler collection factory holds a reference back to this factory.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Handler;
using DorvaLin.Core.Framework.Data.Hierarchy.Definition;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Linking.BackingValue;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.Permission.Role;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.Framework.Data.Text;
using DorvaLin.Core.Framework.Data.Validation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.DependentObjects;
using LorleRix.Backend.Services.Linking;
using LorleRix.Backend.Services.Users;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data {
	internal class CoreDataObjectFactory : ICoreDataObjectFactory {
		private readonly ISession _session;

		/// <summary>
		/// Along with the session and the part factory, the virtual field handler, suggestion
		/// provider, script context and script evaluator dependencies are passed unchanged into
		/// every core data object built here; the type definition repository and listener factory
		/// are used only inside this class.
		/// </summary>
		private readonly IVirtualFieldHandlerRepository _virtualFieldHandlerRepository;
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly ICoreDataObjectListenerCollectionFactory _coreDataObjectListenerCollectionFactory;
		private readonly IScriptContextRepository _scriptContextRepository;
		private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
		private readonly ISuggestionProviderRepository _suggestionProviderRepository;

		private readonly ICoreDataObjectPartFactory _coreDataObjectPartFactory;

		/// <summary>
		/// Most parameters are not kept as fields: they only feed the handler collection factory
		/// built below, and the value formatter goes only to the part factory.
		/// </summary>
		public CoreDataObjectFactory([NotNull] ISession session, [NotNull] IVirtualFieldHandlerRepository virtualFieldHandlerRepository,
				[NotNull] IObjectTypeDefinitionRepository objectTypeDefinitionRepository, [NotNull] IValueFormatterService valueFormatterService,
				[NotNull] ICoreDataObjectListenerCollectionFactory coreDataObjectListenerCollectionFactory, [NotNull] IScriptContextRepository scriptContextRepository,
				[NotNull] IScriptEvaluatorFactory scriptEvaluatorFactory, [NotNull] ISuggestionProviderRepository suggestionProviderRepository, [NotNull] IBackend backend,
				[NotNull] IServerFeatureSet serverFeatureSet, [NotNull] ICoreLinkDefinitionRepository coreLinkDefinitionRepository, [NotNull] IBackendLinkHandler backendLinkHandler,
				[NotNull] IBackingValueGeneratorRepository backingValueGeneratorRepository, [NotNull] ICoreHierarchyDefinitionRepository coreHierarchyDefinitionRepository,
				[NotNull] ICorePermissionLevelRepository corePermissionLevelRepository, [NotNull] ICorePermissionOwnerRepository corePermissionOwnerRepository,
				[NotNull] ICorePermissionRoleRepository corePermissionRoleRepository, [NotNull] ITextValueAccessorFactory textValueAccessorFactory, [NotNull] IBackendDependentObjectHandler backendDependentObjectHandler,
				[NotNull] ISessionAwareCacheManager sessionAwareCacheManager, [NotNull] ICoreTagRepository coreTagRepository, [NotNull] ICoreDependentObjectSorterRepository coreDependentObjectSorterRepository,
				[NotNull] IBackendUserFieldHandler backendUserFieldHandler, [NotNull] ISummaryValuesFactory summaryValuesFactory) {
			_session = session;

			_virtualFieldHandlerRepository = virtualFieldHandlerRepository;
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_coreDataObjectListenerCollectionFactory = coreDataObjectListenerCollectionFactory;
			_scriptContextRepository = scriptContextRepository;
			_scriptEvaluatorFactory = scriptEvaluatorFactory;
			_suggestionProviderRepository = suggestionProviderRepository;

			// Passing this gives the handler collection factory a reference back to this factory,
			// so the objects it builds reach the same creation paths.
			var coreDataHandlerCollectionFactory = new CoreDataHandlerCollectionFactory(_session, backend, this, objectTypeDefinitionRepository, serverFeatureSet, coreLinkDefinitionRepository, backendLinkHandler,
				backingValueGeneratorRepository, coreHierarchyDefinitionRepository, corePermissionLevelRepository, corePermissionOwnerRepository, corePermissionRoleRepository, textValueAccessorFactory,
				backendDependentObjectHandler, sessionAwareCacheManager, coreTagRepository, coreDependentObjectSorterRepository, backendUserFieldHandler, summaryValuesFactory);

			// One part factory is handed to every object constructed here and builds fields,
			// change coordinators, validators, handlers and summaries on request.
			_coreDataObjectPartFactory = new CoreDataObjectPartFactory(valueFormatterService, _scriptEvaluatorFactory, coreDataHandlerCollectionFactory, summaryValuesFactory);
		}

		// ================================================================================
		// ICoreDataObjectFactory Interface
		// ================================================================================
		public ICoreDataObject Create(IDataObject completeDataObject, ObjectType objectType) {
			// Wraps the data object as given, not partial and without a SavingDataObject wrapper,
			// so listeners treat it as non-editing unless the caller already passed a
			// SavingDataObject.
			return ConstructCoreDataObject(completeDataObject, objectType, false);
		}

		public ICoreDataObject CreateNewForEditing(ObjectType objectType) {
			// Same as the overload below with no preset field values.
			return CreateNewForEditing(objectType, DataObjectFieldValues.Empty);
		}

		public ICoreDataObject CreateNewForEditing(ObjectType objectType, DataObjectFieldValues presetFieldValues) {
			return ConstructNewCoreDataObjectForEditing(objectType, presetFieldValues);
		}

		public ICoreDataObject CloneForEditing(ICoreDataObject originalCoreDataObject) {
			return CloneCoreDataObjectForEditing(originalCoreDataObject);
		}

		/// <summary>
		/// Without the link-source marker and source fields, the data becomes a plain partial
		/// object; with them, the source fields are copied into a second object that the result
		/// delegates to. A null objectType means the type is resolved from the data object's own
		/// type name.
		/// </summary>
		public ICoreDataObject CreatePartial(IDataObject partialDataObject, ObjectType objectType = null) {
			if (ContainsLinkSourceDataObject(partialDataObject)) {
				return ConstructCoreDataObjectWithLinkSource(partialDataObject, objectType, CreateLinkSourceCoreDataObject(partialDataObject));
			}
			return ConstructCoreDataObject(partialDataObject, objectType, true);
		}

		private bool ContainsLinkSourceDataObject(IDataObject dataObject) {
			// Both conditions are required: the marker field supplies the source type name, and at
			// least one key for which IsSourceField() is true supplies values; either one alone
			// yields a plain partial object.
			return dataObject.Fields.ContainsKey("SOURCE_OBJECT_TYPE_FOR_CUSTOM_QUERY") && dataObject.Fields.Keys.Any(field => field.IsSourceField());
		}

		private ICoreDataObject CreateLinkSourceCoreDataObject(IDataObject dataObject) {
			// The marker field's value names the source object type and is cast to ObjectTypeName
			// for the new data object.
			var sourceDataObjectTypeName = dataObject.GetField<string>("SOURCE_OBJECT_TYPE_FOR_CUSTOM_QUERY");

			var sourceDataObject = new DataObject((ObjectTypeName) sourceDataObjectTypeName);
			// Each key is split into a type part and a field part; only keys whose type part
			// passes IsSourceType are copied, under the bare field name, and all other keys are
			// skipped.
			foreach (var fieldValuePair in dataObject.Fields) {
				ObjectTypeName fieldObjectTypeName;
				FieldName fieldName;
				fieldValuePair.Key.ExtractObjectTypeNameAndFieldName(out fieldObjectTypeName, out fieldName);
				if (!fieldObjectTypeName.IsSourceType()) {
					continue;
				}

				sourceDataObject.SetField(fieldName, fieldValuePair.Value);
			}

			// A null type makes the definition resolve from the source type name set above; the
			// source object is always built as partial.
			return ConstructCoreDataObject(sourceDataObject, null, true);
		}

		private ICoreDataObject ConstructCoreDataObjectWithLinkSource(IDataObject dataObject, ObjectType objectType, ICoreDataObject linkSourceCoreDataObject) {
			// This path always builds a partial object, since CreatePartial is its only caller.
			GetCoreDataObjectCreationParameters(dataObject, objectType, out var objectTypeDefinition, out var coreDataObjectListeners);
			return new CoreDataObjectWithLinkSource(_session, _virtualFieldHandlerRepository, _suggestionProviderRepository, _scriptContextRepository, _scriptEvaluatorFactory,
				_coreDataObjectPartFactory, dataObject, true, objectTypeDefinition, linkSourceCoreDataObject, coreDataObjectListeners);
		}

		private ICoreDataObject ConstructCoreDataObject(IDataObject dataObject, ObjectType objectType, bool partial) {
			GetCoreDataObjectCreationParameters(dataObject, objectType, out var objectTypeDefinition, out var coreDataObjectListeners);
			return new CoreDataObject(_session, _virtualFieldHandlerRepository, _suggestionProviderRepository, _scriptContextRepository, _scriptEvaluatorFactory,
				_coreDataObjectPartFactory, dataObject, partial, objectTypeDefinition, coreDataObjectListeners);
		}

		/// <summary>
		/// Neither lookup fails, because a missing definition is replaced by the repository's
		/// fallback. Listeners are created per type name, and the is SavingDataObject test tells
		/// the listener factory whether this is an editing object.
		/// </summary>
		private void GetCoreDataObjectCreationParameters(IDataObject dataObjectToWrap, ObjectType objectType, [NotNull] out IObjectTypeDefinition objectTypeDefinition,
				[NotNull] out IEnumerable<ICoreDataObjectListener> coreDataObjectListeners) {
			if (objectType == null) {
				objectTypeDefinition = GetObjectTypeDefinitionFromDataObject(dataObjectToWrap);
				// The type is taken from the resolved definition so the listener lookup below has
				// a name even when no type was given.
				objectType = objectTypeDefinition.ObjectType;
			} else {
				objectTypeDefinition = GetObjectTypeDefinitionFromObjectType(objectType);
			}
			coreDataObjectListeners = _coreDataObjectListenerCollectionFactory.Create(objectType.Name, dataObjectToWrap is SavingDataObject);
		}

		private ICoreDataObject ConstructNewCoreDataObjectForEditing(ObjectType objectType, DataObjectFieldValues presetFieldValues) {
			// Writable is true only if a definition exists for the type and it allows creation; an
			// unknown type yields a non-writable new object rather than an error.
			var writable = _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out var objectTypeDefinition) && objectTypeDefinition.CanCreate;
			var newDataObject = new SavingDataObject(new DataObject(objectType.Name) {Writable = writable});
			// Presets are written through the SavingDataObject wrapper's SetField after wrapping;
			// the parameterless overload passes DataObjectFieldValues.Empty here.
			foreach (var presetFieldValuePair in presetFieldValues.Values) {
				newDataObject.SetField(presetFieldValuePair.Key, presetFieldValuePair.Value);
			}

			return ConstructCoreDataObject(newDataObject, objectType, false);
		}

		private ICoreDataObject CloneCoreDataObjectForEditing(ICoreDataObject originalCoreDataObject) {
			// Dependent objects are cloned through CloneDependentForEditing so the clone keeps the
			// original's parent and IsNew flag.
			var dependentCoreDataObject = originalCoreDataObject as IDependentCoreDataObject;
			if (dependentCoreDataObject != null) {
				return CloneDependentForEditing(dependentCoreDataObject);
			}

			// Automatically marks the SavingDataObject as modifiable if the base is an object from the server. We need to copy the field values directly from the original IDataObject to avoid
			// marking all fields as modified that have a value before cloning an object.
			var clonedDataObject = new SavingDataObject(originalCoreDataObject.WrappedDataObject);
			// The cast holds because ConstructCoreDataObject always returns a new CoreDataObject;
			// the original's type is passed, so the definition is looked up by type rather than by
			// name.
			var clonedCoreDataObject = (CoreDataObject) ConstructCoreDataObject(clonedDataObject, originalCoreDataObject.ObjectType, false);
			// Links the editable copy back to the object it was cloned from.
			clonedCoreDataObject.EditableCopyOriginal = originalCoreDataObject;
			return clonedCoreDataObject;
		}

		public IDependentCoreDataObject CreateDependent(ICoreDataObject parentCoreDataObject, IDataObject dependentDataObjectToWrap, bool isNew, ObjectType objectType = null) {
			// When the parent is being edited, the dependent's data is wrapped in a
			// SavingDataObject so it is created as an editing object too; otherwise it is used as
			// given.
			var dependentDataObject = parentCoreDataObject.IsEditingObject ? new SavingDataObject(dependentDataObjectToWrap) : dependentDataObjectToWrap;
			return ConstructDependentCoreDataObject(parentCoreDataObject, dependentDataObject, isNew, objectType);
		}

		public IDependentCoreDataObject CloneDependentForEditing(IDependentCoreDataObject originalDependentCoreDataObject) {
			// Automatically marks the SavingDataObject as modifiable if the base is an object from the server. We need to copy the field values directly from the original IDataObject to avoid
			// marking all fields as modified that have a value before cloning an object.
			var clonedDataObject = new SavingDataObject(originalDependentCoreDataObject.WrappedDataObject);
			// Reuses the original's parent, IsNew flag and type, so the clone sits under the same
			// parent.
			return ConstructDependentCoreDataObject(originalDependentCoreDataObject.Parent, clonedDataObject, originalDependentCoreDataObject.IsNew, originalDependentCoreDataObject.ObjectType);
		}

		private IDependentCoreDataObject ConstructDependentCoreDataObject(ICoreDataObject parentCoreDataObject, IDataObject dependentDataObject, bool isNew, ObjectType objectType) {
			// Dependents are never built as partial objects, and isNew is forwarded as given.
			GetCoreDataObjectCreationParameters(dependentDataObject, objectType, out var objectTypeDefinition, out var coreDataObjectListeners);
			return new DependentCoreDataObject(_session, _virtualFieldHandlerRepository, _suggestionProviderRepository, _scriptContextRepository, _scriptEvaluatorFactory,
				_coreDataObjectPartFactory, dependentDataObject, false, isNew, objectTypeDefinition, parentCoreDataObject, coreDataObjectListeners);
		}

		/// <summary>
		/// A null list yields an empty mass data object. Each entry goes through CreatePartial, so
		/// link-source detection runs per entry, and the same objectType, possibly null, applies to
		/// all. AddRange enumerates the lazy Select at once, so every object is built here.
		/// </summary>
		public ICoreMassData CreateCoreMassData(IDataObjectList dataObjectListToWrap, ObjectType objectType = null) {
			var coreDataObjects = new List<ICoreDataObject>();
			if (dataObjectListToWrap != null) {
				var partialCoreDataObjects = dataObjectListToWrap.Objects.Select(dataObject => (ICoreDataObject) CreatePartial(dataObject, objectType));
				coreDataObjects.AddRange(partialCoreDataObjects);
			}

			return new CoreMassData(coreDataObjects);
		}

		public ICoreMassData CreateEmptyCoreMassData() {
			// Uses CoreMassData's parameterless constructor instead of passing an empty list.
			return new CoreMassData();
		}

		// ================================================================================
		// Other stuff below
		// ================================================================================
		private IObjectTypeDefinition GetObjectTypeDefinitionFromDataObject(IDataObject dataObject) {
			// Used when no type was given: the data object's own type name drives the lookup, and
			// a fallback definition is created for names the repository does not know.
			var objectTypeName = dataObject.ObjectTypeName;
			if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeName, out var objectTypeDefinition)) {
				return objectTypeDefinition;
			}

			return _objectTypeDefinitionRepository.CreateFallbackObjectTypeDefinition(objectTypeName);
		}

		private IObjectTypeDefinition GetObjectTypeDefinitionFromObjectType(ObjectType objectType) {
			// On a miss the fallback is created from the type's name, the same fallback as the
			// name-based lookup.
			if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out var objectTypeDefinition)) {
				return objectTypeDefinition;
			}

			return _objectTypeDefinitionRepository.CreateFallbackObjectTypeDefinition(objectType.Name);
		}
	}
}
