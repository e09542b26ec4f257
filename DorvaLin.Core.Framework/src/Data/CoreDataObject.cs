/*
 * Wraps a raw data object so each field is read and written through a field object built on first
 * access, with its handler and suggestion provider chosen from the object type definition or,
 * failing that, from the type of the stored value. Change notifications from the wrapped object
 * are forwarded to the fields already built, while batches and deferred work go through one change
 * coordinator that is shared with every field. The handler set (permissions, links, tags,
 * recurrences and others) is created lazily as one collection and driven by the refresh, save,
 * editable-copy and delete hooks. Only an object wrapping a SavingDataObject is an editing object:
 * it alone gets a validator, scripted field handlers and the save and delete hooks, while a read
 * object takes the editable-copy hooks instead. Listeners are told of creation, of the data object
 * being set and of each save, and any one of them can veto editing and deletion.
 */
using VelreRa.Extensions;
using VelreRa.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Collection;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Handler;
using DorvaLin.Core.Framework.Data.Handler.ComplexValue;
using DorvaLin.Core.Framework.Data.Handler.DependentObject;
using DorvaLin.Core.Framework.Data.Handler.Duplication;
using DorvaLin.Core.Framework.Data.Handler.Editing;
using DorvaLin.Core.Framework.Data.Handler.Hierarchy;
using DorvaLin.Core.Framework.Data.Handler.Link;
using DorvaLin.Core.Framework.Data.Handler.Permission;
using DorvaLin.Core.Framework.Data.Handler.Recurrences;
using DorvaLin.Core.Framework.Data.Handler.Tagging;
using DorvaLin.Core.Framework.Data.Handler.TypeStatus;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using DorvaLin.Core.Framework.Data.Suggestion.Provider.Default;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Data.Validation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Data;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    /// <summary>
    /// Also acts as the change-event owner for its own FieldValuesChanged event, so it can hand
    /// itself to the coordinator through FieldValueChangeEventOwner.
    /// </summary>
    internal class CoreDataObject : ICoreDataObject, ICoreXrmObject, ICoreDataChangeEventOwner<CoreDataObjectFieldValuesChangedEventArgs>
    {
        private static readonly ILogger Logger = LogManager.Get(nameof(CoreDataObject));

        private readonly ISession _session = null!;

        private readonly IVirtualFieldHandlerRepository _virtualFieldHandlerRepository = null!;

        private readonly ISuggestionProviderRepository _suggestionProviderRepository = null!;

        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory = null!;
        private readonly ICoreDataObjectPartFactory _coreDataObjectPartFactory = null!;
        private readonly ICoreDataChangeCoordinator _coreDataChangeCoordinator = null!;

        private readonly ICoreDataValidator _coreDataValidator = null!;

        /// <summary>
        /// Cache of built fields keyed by name; GetField fills it on first access, and
        /// SetCustomFieldHandler overwrites an entry, leaving the old field object with whoever
        /// still holds it.
        /// </summary>
        private readonly IDictionary<FieldName, ICoreField> _fields = new Dictionary<FieldName, ICoreField>();
        /// <summary>
        /// Notification order follows attach order; nothing here removes a listener or skips a
        /// duplicate.
        /// </summary>
        private readonly List<ICoreDataObjectListener> _listeners = new List<ICoreDataObjectListener>();
        protected IReadOnlyCollection<ICoreDataObjectListener> Listeners => _listeners;

        /// <summary>
        /// Created only when the first scripted summary item is evaluated.
        /// </summary>
        private Dictionary<ScriptProperty, IValueEvaluator<string>> _summaryScriptEvaluators = null!;

        public GUID? GGUID => WrappedDataObject.GGUID;
        /// <summary>
        /// Set only in the constructor and only when the wrapped object has no GGUID; for stored
        /// records it keeps the default value.
        /// </summary>
        public GUID TransientNewGguid { get; }

        public ObjectType? ObjectType => ObjectTypeDefinition.ObjectType;
        public ObjectTypeName? ObjectTypeName => ObjectType?.Name;

        public IObjectTypeDefinition ObjectTypeDefinition { get; }
        
        /// <summary>
        /// Reads the wrapped object's GGUID on each call, so it turns false once the wrapped object
        /// reports one.
        /// </summary>
        public virtual bool IsNew => GGUID == null;
        public bool IsEditingObject { get; }
        /// <summary>
        /// The record an editable copy was cloned from (set by the factory); the saver tells it of the copy's save.
        /// </summary>
        internal ICoreDataObject EditableCopyOriginal { get; set; }
        public bool IsPartial { get; }
        /// <summary>
        /// Reads the system flag straight from the wrapped object, bypassing the field objects and
        /// their handlers.
        /// </summary>
        public bool IsUncommitted => WrappedDataObject.GetField<bool>(FieldNames.IsSystemUncommitted);

        public virtual ICoreField this[FieldName fieldName] => GetOrCreateField(fieldName);


        /// <summary>
        /// The order of steps matters: the coordinator must exist before any field is built, the
        /// wrapped object must be set before GGUID is read, and the handler Lazy must exist before
        /// listeners run. Listeners are notified of creation before FieldsChanged is subscribed, so
        /// changes a listener makes in OnCreate reach no field through
        /// WrappedDataObjectOnFieldsChanged, while changes made in OnDataObjectSet do.
        /// </summary>
        public CoreDataObject(ISession session, IVirtualFieldHandlerRepository virtualFieldHandlerRepository,
                              ISuggestionProviderRepository suggestionProviderRepository, IScriptContextRepository scriptContextRepository,
                              IScriptEvaluatorFactory scriptEvaluatorFactory, ICoreDataObjectPartFactory coreDataObjectPartFactory,
                              IDataObject dataObjectToWrap, bool isPartial, IObjectTypeDefinition objectTypeDefinition, IEnumerable<ICoreDataObjectListener> coreDataObjectListeners = null)
        {
            _session = session;
            _virtualFieldHandlerRepository = virtualFieldHandlerRepository;
            _suggestionProviderRepository = suggestionProviderRepository;
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
            _coreDataObjectPartFactory = coreDataObjectPartFactory;

            ObjectTypeDefinition = objectTypeDefinition;

            // One coordinator per object; every field built by CreateField gets this same
            // instance, so batches started here cover all of them.
            _coreDataChangeCoordinator = coreDataObjectPartFactory.CreateChangeCoordinator();
           
            InitializeScriptContexts(scriptContextRepository);

            WrappedDataObject = dataObjectToWrap;

            IsPartial = isPartial;

            // GGUID reads WrappedDataObject, so this check only works after the assignment above.
            if (GGUID == null)
            {
                TransientNewGguid = GUID.Generate();
            }

            // Tests the concrete SavingDataObject type, while TryGetWrappedSavingDataObject tests
            // the ISavingDataObject interface.
            IsEditingObject = dataObjectToWrap is SavingDataObject;
            if (IsEditingObject)
            {
                _coreDataValidator = _coreDataObjectPartFactory.CreateValidator(this, StandaloneScriptContextProvider);
                // The validator reports a field whose validation inputs changed, and
                // OnFieldValidationDependencyChanged passes that on to the field if it has been
                // built.
                _coreDataValidator.FieldValidationDependencyChanged += OnFieldValidationDependencyChanged;
            }

            // Only creates the Lazy here; the handlers themselves are built on first use of any
            // handler property, which may already happen inside a listener's OnCreate.
            InitializeDataHandlers();

            // A null listener sequence is treated as empty, so the notifications below just do
            // nothing.
            var objectListeners = coreDataObjectListeners ?? Enumerable.Empty<ICoreDataObjectListener>();
            AttachListeners(objectListeners);
            NotifyListenersOnCreate();

            WrappedDataObject.FieldsChanged += WrappedDataObjectOnFieldsChanged;

            NotifyListenersOnDataObjectSet();
        }


        #region General

        public IDataObject WrappedDataObject { get; }

        /// <summary>
        /// Uses an interface cast, so a wrapped object implementing ISavingDataObject counts here
        /// even if it is not a SavingDataObject.
        /// </summary>
        public bool TryGetWrappedSavingDataObject(out ISavingDataObject savingDataObject)
        {
            savingDataObject = WrappedDataObject as ISavingDataObject;
            return savingDataObject != null;
        }

        #endregion



        #region Fields

        public virtual ICoreField GetField(FieldName fieldName) => GetOrCreateField(fieldName);

        /// <summary>
        /// A name is built once and then served from _fields, so every caller shares the same field
        /// object and its state.
        /// </summary>
        private ICoreField GetOrCreateField(FieldName fieldName)
        {
            if (_fields.TryGetValue(fieldName, out var field))
                return field;

            return CreateField(fieldName);
        }

        /// <summary>
        /// Builds a field in a fixed sequence: find the definition, choose a suggestion provider,
        /// pick a handler, wrap it for scripts (editing objects only), then wrap it for currency.
        /// With no definition there is no suggestion provider and the handler comes from the
        /// virtual handler repository or is the null handler.
        /// </summary>
        private ICoreField CreateField(FieldName fieldName, IFieldHandler fieldHandler = null)
        {
            IFieldDefinition fieldDefinition = GetFieldDefinition(fieldName);

            ISuggestionProvider suggestionProvider = null;
            if (fieldDefinition != null)
            {
                // This provider comes from the permission handler, so building this field forces
                // the whole handler collection to be created.
                if (fieldName == FieldNames.ForeignEditPermission)
                {
                    suggestionProvider = Permissions.ForeignAccess.CreateForeignEditPermissionSuggestionProvider();
                }
                else
                {
                    suggestionProvider = _suggestionProviderRepository.GetSuggestionProvider(ObjectTypeName, fieldDefinition);
                }

                // The scripted provider receives the provider chosen above, so a script-backed
                // suggestion wraps the base suggestions rather than replacing them.
                if (fieldDefinition.SuggestionScript != null)
                {
                    suggestionProvider = ScriptedSuggestionProvider.CreateFromDefinition(_scriptEvaluatorFactory, ObjectTypeName, fieldDefinition,
                                                                                         suggestionProvider, StandaloneScriptContextProvider);
                }
            }

            // With a delegating definition the handler is taken from the delegate's own field
            // name, and any handler passed in is ignored, but the field is still stored under the
            // requested name and keeps the suggestion provider chosen from the original
            // definition.
            if (fieldDefinition?.DelegatingFieldDefinition != null)
            {
                fieldDefinition = fieldDefinition.DelegatingFieldDefinition;
                fieldHandler = GetFieldHandler(fieldDefinition.FieldName, fieldDefinition);
            }
            else if (fieldHandler == null)
            {
                fieldHandler = GetFieldHandler(fieldName, fieldDefinition);
            }

            // Field scripts are wrapped only on editing objects, so a read object reports the
            // stored value rather than a computed one.
            if (IsEditingObject)
            {
                if (fieldDefinition?.Script != null)
                {
                    fieldHandler = new ScriptedFieldHandler(fieldHandler, StandaloneScriptContextProvider, fieldDefinition.Script);
                }
            }

            // The currency wrapper is applied last, so it sits outside any scripted wrapper.
            if (fieldName == ObjectTypeDefinition.CurrencyFieldName)
            {
                fieldHandler = CurrencyFieldHandler.Create(_session, fieldHandler);
            }

            return CreateField(fieldName, fieldDefinition, fieldHandler, suggestionProvider);
        }

        /// <summary>
        /// The field is stored before Initialize runs, so a GetField call for the same name during
        /// initialization returns this instance instead of building a second one.
        /// </summary>
        private ICoreField CreateField(FieldName fieldName, IFieldDefinition fieldDefinition, IFieldHandler fieldHandler, ISuggestionProvider suggestionProvider)
        {
            var field = _coreDataObjectPartFactory.CreateField(this, fieldName, fieldDefinition, fieldHandler, suggestionProvider,
                                                               _coreDataChangeCoordinator, _coreDataValidator);
            _fields[fieldName] = field;

            field.Initialize();

            return field;
        }

        /// <summary>
        /// The type definition wins; otherwise the definition is inferred from the raw stored
        /// value. For example, a stored 42 (int) gives an Int database field with full rights,
        /// while a missing field, a null value or any type outside the five listed gives null.
        /// </summary>
        private IFieldDefinition GetFieldDefinition(FieldName fieldName)
        {
            IFieldDefinition CreateDatabaseFieldDefinition(FieldType fieldType)
            {
                return new FieldDefinition(fieldName, fieldType) { IsDatabaseField = true, Right = FieldRight.Full };
            }

            if (ObjectTypeDefinition?.Fields != null && ObjectTypeDefinition.Fields.TryGetValue(fieldName, out var fieldDefinition))
            {
                return fieldDefinition;
            }

            if (!WrappedDataObject.TryGetField(fieldName, out var fieldValue))
            {
                return null;
            }

            switch (fieldValue)
            {
                case string _:
                    return CreateDatabaseFieldDefinition(FieldType.String);
                case bool _:
                    return CreateDatabaseFieldDefinition(FieldType.Boolean);
                case DateTime _:
                    return CreateDatabaseFieldDefinition(FieldType.DateTime);
                case int _:
                    return CreateDatabaseFieldDefinition(FieldType.Int);
                case decimal _:
                    return CreateDatabaseFieldDefinition(FieldType.Decimal);
            }

            return null;
        }

        private IFieldHandler GetFieldHandler(FieldName fieldName, IFieldDefinition fieldDefinition)
        {
            // A defined field counts as a database field when its definition says so or when the
            // wrapped object actually holds a value for it.
            bool isDatabaseField = fieldDefinition != null && (fieldDefinition.IsDatabaseField || WrappedDataObject.ContainsField(fieldName));

            // Looked up even without a definition, so a purely virtual field still gets its
            // handler at the end of this method.
            var virtualFieldHandler = _virtualFieldHandlerRepository.GetFieldHandler(ObjectTypeName, fieldName);
            // A custom database handler is used only for a database field; otherwise the null
            // handler is returned at once, with no fallback to the checks below.
            if (virtualFieldHandler is ICustomDatabaseFieldHandler)
                return isDatabaseField ? virtualFieldHandler : NullFieldHandler.Instance;

            if (fieldDefinition != null)
            {
                if (fieldName == FieldNames.ForeignEditPermission)
                {
                    return Permissions.ForeignAccess.CreateForeignEditPermissionFieldHandler();
                }

                // A stored value takes precedence over link handling, so a Link field present in
                // the wrapped object is read as a plain database value.
                if (isDatabaseField)
                {
                    return DatabaseFieldHandler.Instance;
                }

                if (fieldDefinition.FieldType == FieldType.Link)
                {
                    // When no link handler is produced the method falls through to the virtual
                    // handler, then to the null handler.
                    var linkHandler = InternalLinks.CreateLinkFieldHandler(fieldDefinition);
                    if (linkHandler != null)
                        return linkHandler;
                }
            }

            if (virtualFieldHandler != null)
                return virtualFieldHandler;

            return NullFieldHandler.Instance;
        }

        /// <summary>
        /// Registers the given handler directly: it replaces any field of that name, has no
        /// suggestion provider, and gets neither the scripted nor the currency wrapper.
        /// </summary>
        public void SetCustomFieldHandler(FieldName fieldName, FieldType fieldType, IFieldHandler fieldHandler)
        {
            var fieldDefinition = new FieldDefinition(fieldName, fieldType);

            CreateField(fieldName, fieldDefinition, fieldHandler, null);
        }

        /// <summary>
        /// Generates a summary based on the current data object instance.
        /// </summary>
        public SummaryValues GenerateSummary()
        {
            var configuration = SummaryConfiguration.Create(ObjectTypeDefinition);
            return GenerateSummary(configuration);
        }

        /// <summary>
        /// Generates a summary by the given summary configuration.
        /// </summary>
        public SummaryValues GenerateSummary(SummaryConfiguration summaryConfiguration)
        {
            if (summaryConfiguration == null)
                return SummaryValues.Empty;

            // Reading the Deactivated field builds it through GetField if it does not exist yet;
            // without a configured field the summary is not deactivated.
            bool isDeactivated = summaryConfiguration.Deactivated != null && GetField(summaryConfiguration.Deactivated).GetValue<bool>();

            var parameters = new CoreDataObjectSummaryParameters(GenerateSummaryValue(summaryConfiguration.Caption),
                                                                 GenerateSummaryValue(summaryConfiguration.Description),
                                                                 GenerateSummaryValue(summaryConfiguration.Icon), isDeactivated);

            return _coreDataObjectPartFactory.CreateSummary(this, parameters);
        }

        /// <summary>
        /// An empty item gives an empty string, a scripted item is evaluated, and otherwise the
        /// field's display value is used with null turned into an empty string.
        /// </summary>
        private string GenerateSummaryValue(SummaryItemConfiguration summaryItemConfiguration)
        {
            if (summaryItemConfiguration.IsEmpty)
                return string.Empty;

            if (summaryItemConfiguration.Scripted)
                return GenerateSummaryValueFromScript(summaryItemConfiguration.Script);

            var fieldName = summaryItemConfiguration.FieldName;
            return GetField(fieldName).DisplayValue ?? string.Empty;
        }

        /// <summary>
        /// One evaluator per script property, kept for the life of this object. It runs against the
        /// summary script context rather than the standalone one, and change listening is disabled,
        /// so it computes only when asked.
        /// </summary>
        private string GenerateSummaryValueFromScript(ScriptProperty scriptProperty)
        {
            if (_summaryScriptEvaluators == null)
            {
                _summaryScriptEvaluators = new Dictionary<ScriptProperty, IValueEvaluator<string>>();
            }

            if (!_summaryScriptEvaluators.TryGetValue(scriptProperty, out var evaluator))
            {
                evaluator = _scriptEvaluatorFactory.CreateForScriptProperty<string>(SummaryScriptContextProvider, scriptProperty, ScriptEvaluatorOptions.DisableChangeListening);

                _summaryScriptEvaluators[scriptProperty] = evaluator;
            }

            return evaluator.GetValue(string.Empty);
        }

        #endregion



        #region DataHandlers

        /// <summary>
        /// Created in InitializeDataHandlers; the handler properties below all read the same
        /// collection, so the factory runs once per object.
        /// </summary>
        private Lazy<ICoreDataHandlerCollection> _dataHandlersLazy;

        public ICorePermissionHandler Permissions => _dataHandlersLazy.Value.PermissionHandler;
        public ICoreDependentObjectHandler DependentObjects => _dataHandlersLazy.Value.DependentObjectHandler;
        public ICoreInternalLinkHandler InternalLinks => _dataHandlersLazy.Value.LinkHandler;
        /// <summary>
        /// Same instance as InternalLinks, exposed through the narrower interface.
        /// </summary>
        public ICoreLinkHandler Links => InternalLinks;
        public ICoreHierarchyHandler Hierarchies => _dataHandlersLazy.Value.HierarchyHandler;
        public ICoreTypeStatusHandler TypeStatus => _dataHandlersLazy.Value.TypeStatusHandler;
        public ICoreComplexValueHandler ComplexValues => _dataHandlersLazy.Value.ComplexValueHandler;
        public ICoreEditingHandler Editing => _dataHandlersLazy.Value.EditingHandler;
        public ICoreDuplicationHandler Duplication => _dataHandlersLazy.Value.DuplicationHandler;
        public ICoreTagHandler Tags => _dataHandlersLazy.Value.TagHandler;
        public ICoreRecurrenceHandler Recurrences => _dataHandlersLazy.Value.RecurrenceHandler;

        private void InitializeDataHandlers()
        {
            _dataHandlersLazy = new Lazy<ICoreDataHandlerCollection>(() => _coreDataObjectPartFactory.CreateHandlers(this));
        }

        #endregion

        
        #region Editable / Deletable

        public virtual bool Editable => GetEditable();
        public bool Deletable => GetDeletable();

        //
        // when we're in any kind of read-only mode (mainly permission handling here), a listener can override these values in order to suppress read / write access:
        // e. g. if a user should never be able to edit a ticket that was assigned to him by a specific user, a listener can override the access rights easily without
        //       the need to interfere with the permission management or event get the new permissions "by the ticket" - which would be really confusing in combination with
        //       layout filters...
        //
        private bool WritabilitySuppressedByListeners => _listeners.Any(listener => !listener.OnWritableQueried(this));

        /// <summary>
        /// A listener veto wins first, then the permission override, then the backend flag. For
        /// example, backend Writable false with BackendDisabledWritableIgnored true and
        /// EditingDisabled false gives true, while EditingDisabled true gives false whatever the
        /// backend says.
        /// </summary>
        private bool GetEditable()
        {
            if (WritabilitySuppressedByListeners)
                return false;

            if (Permissions.Available)
            {
                var writabilityOverride = Permissions.DataObjectWritabilityOverride;

                if (writabilityOverride.EditingDisabled) // this disables the backend value, if any
                    return false;

                if (writabilityOverride.BackendDisabledWritableIgnored)
                    return true;
            }

            return WrappedDataObject.Writable;
        }

        /// <summary>
        /// Determines whether the CoreDataObject can be deleted.
        /// </summary>
        private bool GetDeletable()
        {
            if (IsNew || WritabilitySuppressedByListeners || Duplication.IsDuplicate)
                return false;
            
            if (Permissions.Available)
            {
                var writabilityOverride = Permissions.DataObjectWritabilityOverride;

                if (writabilityOverride.DeletionDisabled) // this disables the backend value, if any
                    return false;

                if (writabilityOverride.BackendDisabledWritableIgnored)
                    return true;
            }

            return WrappedDataObject.Writable;
        }

        #endregion

        #region Change Events

        public bool IsBatchedChangeInProgress => _coreDataChangeCoordinator.BatchInProgress;

        /// <summary>
        /// EndBatch runs in finally, so the batch is closed even when the action throws; a null
        /// action still opens and closes an empty batch.
        /// </summary>
        public void BatchChange(Action fieldValueChanges)
        {
            _coreDataChangeCoordinator.StartBatch();
            try
            {
                fieldValueChanges?.Invoke();
            }
            finally
            {
                _coreDataChangeCoordinator.EndBatch(this);
            }
        }

        /// <summary>
        /// Same pairing as BatchChange, but the batch stays open across the awaited work until the
        /// task completes or faults.
        /// </summary>
        public async Task BatchChangeAsync(Func<Task> fieldValueChanges)
        {
            _coreDataChangeCoordinator.StartBatch();
            try
            {
                if (fieldValueChanges != null)
                {
                    await fieldValueChanges().ConfigureAwait(false);
                }
            }
            finally
            {
                _coreDataChangeCoordinator.EndBatch(this);
            }
        }

        public void ExecuteDeferral(CoreDataChangedEventArgs eventArgs, Func<Task> deferral)
        {
            _coreDataChangeCoordinator.ExecuteDeferral(eventArgs, deferral);
        }

        public async Task FinalizePendingChangesAsync()
        {
            await _coreDataChangeCoordinator.FinalizeAllDeferralsAsync().ConfigureAwait(false);
        }

        public void RaiseChangeEvent<TEventOwner, TEventArgs>(TEventOwner eventOwner, TEventArgs eventArgs) where TEventOwner : ICoreDataChangeEventOwner<TEventArgs>
                                                                                                             where TEventArgs : CoreDataChangedEventArgs
        {
            _coreDataChangeCoordinator.RaiseChangeEvent(eventOwner, eventArgs);
        }

        public async Task RaiseChangeEventAndFinalizeDeferralsAsync<TEventOwner, TEventArgs>(TEventOwner eventOwner, TEventArgs eventArgs) where TEventOwner : ICoreDataChangeEventOwner<TEventArgs>
                                                                                                                                             where TEventArgs : CoreDataChangedEventArgs
        {
            await _coreDataChangeCoordinator.RaiseChangeEventAndFinalizeDeferralsAsync(eventOwner, eventArgs).ConfigureAwait(false);
        }

        /// <summary>
        /// Only fields already built are notified; changes to names never accessed are dropped
        /// here, and such fields read the current value when first built.
        /// </summary>
        private void WrappedDataObjectOnFieldsChanged(object sender, DataObjectFieldsChangedEventArgs eventArgs)
        {
            foreach (var change in eventArgs.Changes)
            {
                if (_fields.TryGetValue(change.FieldName, out var coreField))
                {
                    if (change.HasOldValue)
                    {
                        coreField.TriggerValueChangedWithOldValue(change.OldValue);
                    }
                    else
                    {
                        coreField.TriggerValueChangedWithoutOldValue();
                    }
                }
            }
        }

        public event CoreDataObjectFieldValuesChangedEventHandler FieldValuesChanged;

        public ICoreDataChangeEventOwner<CoreDataObjectFieldValuesChangedEventArgs> FieldValueChangeEventOwner => this;

        public void RaiseChangeEvent(CoreDataObjectFieldValuesChangedEventArgs eventArgs)
        {
            FieldValuesChanged?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Identity first, then object type. Two stored objects compare by GGUID, a stored object
        /// and a new one are never equivalent, and two new objects are equivalent only if they
        /// share a wrapped object.
        /// </summary>
        public bool IsEquivalentTo(ICoreDataObject otherCoreDataObject)
        {
            if (this == otherCoreDataObject)
                return true;

            if (otherCoreDataObject == null || !ObjectType.Equals(otherCoreDataObject.ObjectType))
                return false;

            if (GGUID != null && otherCoreDataObject.GGUID != null)
                return this.GGUID == otherCoreDataObject.GGUID;

            if (GGUID == null && otherCoreDataObject.GGUID == null)
                return IsWrappedDataObjectEquivalentTo(otherCoreDataObject.WrappedDataObject);

            return false;
        }

        private bool IsWrappedDataObjectEquivalentTo(IDataObject otherWrappedDataObject)
        {
            var dataObjects = CollectWrappedDataObjects(WrappedDataObject);
            var otherDataObjects = CollectWrappedDataObjects(otherWrappedDataObject);

            // Reference comparison over each side's wrapped object plus, for a SavingDataObject,
            // its original. For example, an editing copy and the read object it was cloned from
            // match when the copy's OriginalDataObject is the very object the other wraps.
            return dataObjects.Intersect(otherDataObjects, VelreRa.Collection.ReferenceEqualityComparer.Default).Any();
        }

        private IEnumerable<IDataObject> CollectWrappedDataObjects(IDataObject dataObject)
        {
            yield return dataObject;

            if (dataObject is SavingDataObject savingDataObject)
            {
                yield return savingDataObject.OriginalDataObject;
            }
        }

        #endregion

        #region Event handling

        public event CoreDataObjectActionEventHandler Changed;

        public void OnRefreshed()
        {
            // If no handler was ever created there is nothing to refresh, and creating handlers
            // only to refresh them is skipped.
            if (!_dataHandlersLazy.IsValueCreated)
                return;

            foreach (var dataHandler in _dataHandlersLazy.Value)
            {
                dataHandler.OnRefreshed();
            }
        }

        /// <summary>
        /// The handler collection is created even for a read object, though only an editing object
        /// runs the steps. Pending deferrals are finalized before the handlers, between the
        /// handlers and the listeners, and after the listeners, so each phase sees settled values
        /// and the save sees all of them.
        /// </summary>
        public async Task OnBeforeSaveAsync()
        {
            var handlers = _dataHandlersLazy.Value;
            if (IsEditingObject)
            {
                await this.FinalizePendingChangesAsync().ConfigureAwait(false);

                foreach (var dataHandler in handlers)
                {
                    await dataHandler.OnBeforeSaveAsync().ConfigureAwait(false);
                }

                await this.FinalizePendingChangesAsync().ConfigureAwait(false);

                await NotifyListenersOnBeforeSave().ConfigureAwait(false);

                await this.FinalizePendingChangesAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Handlers run in collection order, and Changed fires only after all of them have finished
        /// and only for editing objects.
        /// </summary>
        public async Task OnAfterSaveAsync()
        {
            var handlers = _dataHandlersLazy.Value;
            if (IsEditingObject)
            {
                foreach (var dataHandler in handlers)
                {
                    await dataHandler.OnAfterSaveAsync().ConfigureAwait(false);
                }

                FireChanged();
            }
        }

        public async Task OnBeforeSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject)
        {
            // Told to the read record an editable copy was cloned from: its handlers take the copy's
            // saved changes over (links replayed, formatted text, tags). An editing record keeps its own.
            if (!IsEditingObject)
            {
                var handlers = _dataHandlersLazy.Value;

                foreach (var dataHandler in handlers)
                {
                    await dataHandler.OnBeforeSaveEditableCopyAsync(editingCoreDataObject).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Mirrors OnAfterSaveEditableCopyAsync for the read side: the handlers take over the saved
        /// copy, then Changed tells subscribers of the read object that its data moved on.
        /// </summary>
        public async Task OnAfterSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject)
        {
            if (!IsEditingObject)
            {
                var handlers = _dataHandlersLazy.Value;

                foreach (var dataHandler in handlers)
                {
                    await dataHandler.OnAfterSaveEditableCopyAsync(editingCoreDataObject).ConfigureAwait(false);
                }

                FireChanged();
            }
        }

        /// <summary>
        /// Only editing objects run delete hooks; for a read object the handler collection is not
        /// touched here.
        /// </summary>
        public async Task OnAfterDeleteAsync()
        {
            if (IsEditingObject)
            {
                var handlers = _dataHandlersLazy.Value;

                foreach (var dataHandler in handlers)
                {
                    await dataHandler.OnAfterDeleteAsync().ConfigureAwait(false);
                }
            }
        }

        private void FireChanged()
        {
            Changed?.Invoke(this, new CoreDataObjectEventArgs(this));
        }

        /// <summary>
        /// Listeners added after construction do not receive OnCreate or OnDataObjectSet; they only
        /// take part in later writability checks and save notifications.
        /// </summary>
        public void AttachListeners(IEnumerable<ICoreDataObjectListener> coreDataObjectListeners)
        {
            _listeners.AddRange(coreDataObjectListeners);
        }

        /// <summary>
        /// Each listener's failure is logged and the loop continues, so one faulty listener cannot
        /// stop the others or the construction.
        /// </summary>
        private void NotifyListenersOnCreate()
        {
            foreach (var listener in Listeners)
            {
                try
                {
                    listener.OnCreate(this);
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed executing OnCreate on data object listener.", ex);
                }
            }
        }

        private void NotifyListenersOnDataObjectSet()
        {
            foreach (var listener in Listeners)
            {
                try
                {
                    listener.OnDataObjectSet(this);
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed executing OnDataObjectSet on data object listener.", ex);
                }
            }
        }

        /// <summary>
        /// A SaveException stops the loop and propagates to the save caller, so the remaining
        /// listeners are not called; any other exception is logged and the next listener runs.
        /// </summary>
        private async Task NotifyListenersOnBeforeSave()
        {
            foreach (var listener in Listeners)
            {
                try
                {
                    await listener.OnBeforeSave(this).ConfigureAwait(false);
                }
                catch (SaveException)
                {
                    //allow exceptions within the save process to go through (used for custom handling for cancel save)
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed executing OnBeforeSave on data object listener.", ex);
                }
            }
        }

        #endregion


        #region Validation

        public async Task<IEnumerable<ValidationIssue>> ValidateAsync(CoreDataValidationType validationTypes = CoreDataValidationType.All)
        {
            // Read objects have no validator, so they always report no issues.
            if (_coreDataValidator == null)
                return Enumerable.Empty<ValidationIssue>();

            return await _coreDataValidator.ValidateDataObjectAsync(validationTypes).ConfigureAwait(false);
        }

        private void OnFieldValidationDependencyChanged(object sender, FieldName fieldName)
        {
            if (_fields.TryGetValue(fieldName, out var coreField))
            {
                coreField.OnValidationDependencyChanged();
            }
        }

        #endregion
        
        #region Script Evaluators

        /// <summary>
        /// Each access returns a new provider, but all of them resolve the same Lazy context, so
        /// the context is fetched once per object.
        /// </summary>
        public ScriptContextProvider StandaloneScriptContextProvider => new ScriptContextProvider(() => _standaloneScriptContextLazy.Value);
        public ScriptContextProvider SummaryScriptContextProvider => new ScriptContextProvider(() => _summaryScriptContextLazy.Value);

        private Lazy<IScriptContext> _standaloneScriptContextLazy;
        private Lazy<IScriptContext> _summaryScriptContextLazy;

        /// <summary>
        /// The repository is called only on first script use, and the lambdas capture this, so the
        /// context is resolved against this object after construction has set its state.
        /// </summary>
        private void InitializeScriptContexts(IScriptContextRepository scriptContextRepository)
        {
            _standaloneScriptContextLazy = new Lazy<IScriptContext>(() => scriptContextRepository.GetContext(this, ScriptCoreDataObjectUsage.Standalone));
            _summaryScriptContextLazy = new Lazy<IScriptContext>(() => scriptContextRepository.GetContext(this, ScriptCoreDataObjectUsage.Summary));
        }

        /// <summary>
        /// Uses the standalone context, unlike the summary evaluators; options default to normal
        /// change listening.
        /// </summary>
        public IValueEvaluator<TValue> CreateStandaloneScriptEvaluator<TValue>(ScriptProperty scriptProperty, ScriptEvaluatorOptions options = ScriptEvaluatorOptions.Default)
        {
            return _scriptEvaluatorFactory.CreateForScriptProperty<TValue>(StandaloneScriptContextProvider, scriptProperty, options);   
        }

        #endregion
    }
}
