/*
 * Defines the wrapper around a domain IDataObject: per-field access through ICoreField indexed by
 * FieldName, validation, summaries, and handler properties for permissions, dependent objects,
 * links, hierarchies, type status, editing, duplication, tags and recurrences. FieldValuesChanged
 * and Changed report changes, and BatchChange and BatchChangeAsync group field edits. Internal
 * members let fields and handlers raise change events and run deferrals through the object, and
 * the internal lifecycle hooks match those of ICoreDataHandler.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Context.Processor;
using DorvaLin.Core.Framework.Data.Aggregation;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.Framework.Data.Enumeration;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting;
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
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Data.Suggestion;
using DorvaLin.Core.Framework.Data.Validation;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;

namespace DorvaLin.Core.Framework.Data
{
    /// <summary>
    /// A wrapper of an LorleRix IDataObject.
    /// It will proxy many methods to the IDataObject.
    /// </summary>
    public interface ICoreDataObject : ICoreXrmObject
    {
        /// <summary>
        /// This is not a safe backdoor! This should only be used in edge cases. Exercise restraint.
        /// A change event triggered on the wrapped data object may not reach the client.
        /// </summary>
        IDataObject WrappedDataObject { get; }

        bool Editable { get; }

        bool Deletable { get; }

        bool IsNew { get; }

        bool IsEditingObject { get; }

        bool IsPartial { get; }

        bool IsUncommitted { get; }

        internal GUID TransientNewGguid { get; }

        /// <summary>
        /// Equivalence check between two wrappers, separate from reference equality.
        /// </summary>
        bool IsEquivalentTo(ICoreDataObject otherCoreDataObject);

        /// <summary>
        /// Returns the ICoreField for a field name; values are read and written through that field.
        /// </summary>
        ICoreField this[FieldName fieldName] { get; }

        /// <summary>
        /// Try pattern: true only when a saving data object is available through the out parameter.
        /// </summary>
        internal bool TryGetWrappedSavingDataObject(out ISavingDataObject savingDataObject);

        /// <summary>
        /// Defaults to all validation types; pass another CoreDataValidationType to narrow the
        /// checks.
        /// </summary>
        Task<IEnumerable<ValidationIssue>> ValidateAsync(CoreDataValidationType validationTypes = CoreDataValidationType.All);

        /// <summary>
        /// Installs a custom IFieldHandler for a single field, given together with its field type.
        /// </summary>
        void SetCustomFieldHandler(FieldName fieldName, FieldType fieldType, IFieldHandler fieldHandler);

        /// <summary>
        /// Parameterless overload builds a summary without an explicit SummaryConfiguration.
        /// </summary>
        SummaryValues GenerateSummary();

        SummaryValues GenerateSummary(SummaryConfiguration summaryConfiguration);

        //common operations
        ICorePermissionHandler Permissions { get; }
        /// <summary>
        /// Each handler property groups one family of operations on this object.
        /// </summary>
        ICoreDependentObjectHandler DependentObjects { get; }
        ICoreLinkHandler Links { get; }
        internal ICoreInternalLinkHandler InternalLinks { get; }
        ICoreHierarchyHandler Hierarchies { get; }

        ICoreTypeStatusHandler TypeStatus { get; }

        ICoreEditingHandler Editing { get; }

        ICoreDuplicationHandler Duplication { get; }

        ICoreTagHandler Tags { get; }

        ICoreRecurrenceHandler Recurrences { get; }

        internal ICoreComplexValueHandler ComplexValues { get; }

        event CoreDataObjectFieldValuesChangedEventHandler FieldValuesChanged;

        /// <summary>
        /// This triggers for example when the object has been refreshed.
        /// </summary>
        event CoreDataObjectActionEventHandler Changed;

        /// <summary>
        /// Runs a group of field value changes as one batch; IsBatchedChangeInProgress reports a
        /// running batch.
        /// </summary>
        void BatchChange(Action fieldValueChanges);

        /// <summary>
        /// Async form of BatchChange for changes that need to await work.
        /// </summary>
        Task BatchChangeAsync(Func<Task> fieldValueChanges);

        /// <summary>
        /// Lets callers await outstanding change processing before continuing.
        /// </summary>
        Task FinalizePendingChangesAsync();

        internal ICoreDataChangeEventOwner<CoreDataObjectFieldValuesChangedEventArgs> FieldValueChangeEventOwner { get; }

        internal bool IsBatchedChangeInProgress { get; }

        /// <summary>
        /// Same names and constraints as ICoreDataChangeCoordinator's members, exposed on the
        /// object for fields and handlers.
        /// </summary>
        internal void RaiseChangeEvent<TEventOwner, TEventArgs>(TEventOwner eventOwner, TEventArgs eventArgs)
            where TEventOwner : ICoreDataChangeEventOwner<TEventArgs>
            where TEventArgs : CoreDataChangedEventArgs;

        internal Task RaiseChangeEventAndFinalizeDeferralsAsync<TEventOwner, TEventArgs>(TEventOwner eventOwner, TEventArgs eventArgs)
            where TEventOwner : ICoreDataChangeEventOwner<TEventArgs>
            where TEventArgs : CoreDataChangedEventArgs;

        internal void ExecuteDeferral(CoreDataChangedEventArgs eventArgs, Func<Task> deferral);

        /// <summary>
        /// Builds a script evaluator for a script property with this object, yielding values of
        /// TValue.
        /// </summary>
        internal IValueEvaluator<TValue> CreateStandaloneScriptEvaluator<TValue>(
            ScriptProperty scriptProperty,
            ScriptEvaluatorOptions options = ScriptEvaluatorOptions.Default);

        /// <summary>
        /// Same shape as ICoreDataHandler's hooks; save hooks are async, and editable-copy hooks
        /// receive the editing object.
        /// </summary>
        internal void OnRefreshed();

        internal Task OnBeforeSaveAsync();

        internal Task OnAfterSaveAsync();

        internal Task OnBeforeSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject);

        internal Task OnAfterSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject);

        internal Task OnAfterDeleteAsync();
    }
}
