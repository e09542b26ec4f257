/*
 * Works out whether an appointment's recurrence may be edited, which recurrence fields differ from
 * their original values in a pending save, and whether the object is recurring or has a stored
 * recurrence GUID. A fully loaded object is answered from its own fields. A partial object is
 * answered by a backend query on its GGUID. Listeners to EditableChanged are served by a single
 * subscription to the editing node's ChildrenChanged event, which exists only while at least one
 * listener is attached. The nested null handler gives fixed negative answers.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Handler.Editing;
using DorvaLin.Core.Framework.Data.Handler.Permission;
using DorvaLin.Core.Framework.Data.Handler.Permission.External;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace DorvaLin.Core.Framework.Data.Handler.Recurrences
{
    internal class CoreRecurrenceHandler : CoreDataHandlerBase, ICoreRecurrenceHandler
    {
        private readonly IBackend _backend;
        private readonly IServerFeatureSet _serverFeatureSet;

        /// <summary>
        /// Shared stateless handler for objects that get no recurrence support; every member
        /// reports false or null.
        /// </summary>
        internal static ICoreRecurrenceHandler Null { get; } = new NullCoreRecurrenceHandler();

        public bool Available { get; }

        /// <summary>
        /// Recomputed on each read. EditableChanged fires only when the editing node's children
        /// change, so a change in any other condition here raises no event.
        /// </summary>
        public bool Editable => Available
            && _serverFeatureSet.RecurrenceEndpoints.IsAvailable
            && CoreDataObject.IsEditingObject
            && !CoreDataObject.Permissions.Direct.IsCurrentUserInvited
            && CoreDataObject.Permissions.External.Kind != CoreExternalPermissionKind.Teams
            && CoreDataObject.Permissions.External.Kind != CoreExternalPermissionKind.ExchangeSync
            && !IsNestedEdit();

        private EventHandler _editableChanged;
        event EventHandler ICoreRecurrenceHandler.EditableChanged
        {
            add
            {
                // The `!= true` test also covers a null delegate, so the node subscription is made
                // exactly when the first listener arrives.
                if (_editableChanged?.GetInvocationList().Any() != true)
                    RegisterToEditingChildrenChanged();

                _editableChanged += value;
            }

            remove
            {
                _editableChanged -= value;

                // Removing the last listener leaves the delegate null, which drops the node
                // subscription so this handler is no longer referenced by the node.
                if (_editableChanged?.GetInvocationList().Any() != true)
                    UnregisterFromEditingChildrenChanged();
            }
        }

        /// <summary>
        /// Not cached; each get recomputes from the current saving object.
        /// </summary>
        public RecurrenceSchemaChanges? SchemaChanges => GetSchemaChanges();

        public CoreRecurrenceHandler(ICoreDataObject coreDataObject,
            IBackend backend,
            IServerFeatureSet serverFeatureSet,
            ICorePermissionHandler permissionHandler) : base(coreDataObject)
        {
            _backend = backend;
            _serverFeatureSet = serverFeatureSet;
            // Fixed for the handler's lifetime: only appointments qualify, and not those whose
            // external permission requires saving as a sync record.
            Available = CoreDataObject.ObjectTypeName == ObjectTypeNames.Appointment && !permissionHandler.External.RequiresSavingAsSyncRecord;
        }

        private RecurrenceSchemaChanges? GetSchemaChanges()
        {
            // Null means "cannot tell" (no support, partial object, no saving object, or no period
            // GUID), while None means nothing relevant changed.
            if (!Available
                || CoreDataObject.IsPartial
                || !TryGetSavingDataObject(out SavingDataObject savingDataObject)
                || savingDataObject.GetField<string>(FieldNames.Recurrence.PeriodGuid) == null)
            {
                return null;
            }

            RecurrenceSchemaChanges schemaChanges = RecurrenceSchemaChanges.None;

            // Any change to the repeat rule (interval kind, day/month picks, weekday flags) counts
            // as a pattern change.
            if (ValueChanged(savingDataObject,
                FieldNames.Recurrence.PeriodSchema,
                FieldNames.Recurrence.PeriodSchemaDistinct,
                FieldNames.Recurrence.DayOfMonth,
                FieldNames.Recurrence.MonthOfYear,
                FieldNames.Recurrence.PerMonthFirst,
                FieldNames.Recurrence.PerMonthSecond,
                FieldNames.Recurrence.PerMonthThird,
                FieldNames.Recurrence.PerMonthFourth,
                FieldNames.Recurrence.PerMonthLast,
                FieldNames.Recurrence.PerWeekMonday,
                FieldNames.Recurrence.PerWeekTuesday,
                FieldNames.Recurrence.PerWeekWednesday,
                FieldNames.Recurrence.PerWeekThursday,
                FieldNames.Recurrence.PerWeekFriday,
                FieldNames.Recurrence.PerWeekSaturday,
                FieldNames.Recurrence.PerWeekSunday,
                FieldNames.Recurrence.PerWeekWorkday,
                FieldNames.Recurrence.PerWeekWeekendDay,
                FieldNames.Recurrence.PerWeekAnyDay
                ))
            {
                schemaChanges |= RecurrenceSchemaChanges.Pattern;
            }

            // Start, end or occurrence count changes are flagged separately, so both flags can be
            // set; e.g. editing PeriodEnd and PerWeekMonday yields Pattern | Range.
            if (ValueChanged(savingDataObject,
                FieldNames.Recurrence.PeriodStart,
                FieldNames.Recurrence.PeriodEnd,
                FieldNames.Recurrence.PeriodN))
            {
                schemaChanges |= RecurrenceSchemaChanges.Range;
            }

            return schemaChanges;
        }

        /// <summary>
        /// A field counts only if it is dirty and its value differs from the original by
        /// object.Equals, so a field edited and then set back is ignored; Any stops at the first
        /// hit.
        /// </summary>
        private bool ValueChanged(SavingDataObject savingDataObject, params FieldName[] fields)
            => fields.Any(fieldName
                => savingDataObject.IsFieldDirty(fieldName)
                && !Equals(savingDataObject.GetOriginalField<object>(fieldName), savingDataObject.GetField(fieldName)));

        public async Task<bool> IsRecurrentEventAsync()
        {
            if (!Available)
                return false;

            // A loaded object is recurring exactly when PeriodSchema holds a value.
            if (!CoreDataObject.IsPartial)
                return CoreDataObject[FieldNames.Recurrence.PeriodSchema].GetValue<int?>().HasValue;

            // Without a GGUID there is no stored record to look up, so a new partial object is
            // treated as non-recurring.
            if (CoreDataObject.GGUID == null)
                return false;

            try
            {
                // Matches the stored record only if it has a non-null PeriodSchema, so any
                // returned object means "recurring".
                Query query = new Query
                {
                    Filter = new LogicFilter(LogicFilterType.And,
                                    new GuidComparisonFilter(FieldNames.Gguid, ComparisonOperator.Equal, CoreDataObject.GGUID),
                                    new NullComparisonFilter(FieldNames.Recurrence.PeriodSchema, ComparisonOperator.NotNull)),
                    TeamFilter = TeamFilter.CreateAllAccessible(ObjectTypeNames.Appointment)
                };

                DataObjectList eventList = await _backend.GetDataObjectList(CoreDataObject.ObjectTypeName, query, "", null, 1, 1).ConfigureAwait(false);

                return eventList.Objects.Any();
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// For a loaded object this reflects the in-memory PeriodGuid field, not a backend check.
        /// </summary>
        public async Task<bool> IsPersistedRecurrentEventAsync()
            => await GetPeriodGuidAsync().ConfigureAwait(false) != null;

        public async Task<GUID> GetPeriodGuidAsync()
        {
            if (!Available)
                return null;

            // Loaded objects are answered from the field without a backend call.
            if (!CoreDataObject.IsPartial)
                return CoreDataObject[FieldNames.Recurrence.PeriodGuid].GetValue<GUID>();

            if (CoreDataObject.GGUID == null)
                return null;

            try
            {
                Query query = new Query
                {
                    Filter = new LogicFilter(LogicFilterType.And,
                                    new GuidComparisonFilter(FieldNames.Gguid, ComparisonOperator.Equal, CoreDataObject.GGUID),
                                    new NullComparisonFilter(FieldNames.Recurrence.PeriodGuid, ComparisonOperator.NotNull)),
                    TeamFilter = TeamFilter.CreateAllAccessible(ObjectTypeNames.Appointment)
                };

                DataObjectList guidList = await _backend.GetDataObjectList(CoreDataObject.ObjectTypeName, query, "", null, 1, 1).ConfigureAwait(false);

                // An empty result makes FirstOrDefault null, and the null string is cast to GUID.
                return (GUID)guidList.Objects.FirstOrDefault()?.GetField<string>(FieldNames.Recurrence.PeriodGuid);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// True when this object is a child in an edit tree, or is the root but already has child
        /// edits open.
        /// </summary>
        private bool IsNestedEdit()
            => CoreDataObject.IsEditingObject && (!CoreDataObject.Editing.IsRoot || CoreDataObject.Editing.Node.Children.Any());

        private void RegisterToEditingChildrenChanged()
        {
            CoreDataObject.Editing.Node.ChildrenChanged += OnEditingNodeChildrenChanged;
        }

        private void UnregisterFromEditingChildrenChanged()
        {
            CoreDataObject.Editing.Node.ChildrenChanged -= OnEditingNodeChildrenChanged;
        }


        /// <summary>
        /// Only the node's ChildrenChanged event triggers this, because that is the input to
        /// IsNestedEdit that can change while editing.
        /// </summary>
        private void OnEditingNodeChildrenChanged(object sender, EventArgs e)
        {
            RaiseEditableChanged();
        }

        private void RaiseEditableChanged()
        {
            _editableChanged?.Invoke(this, EventArgs.Empty);
        }

        private class NullCoreRecurrenceHandler : NullCoreDataHandlerBase, ICoreRecurrenceHandler
        {
            public bool Available => false;

            public bool Editable => false;

            /// <summary>
            /// Subscriptions are discarded because the values never change.
            /// </summary>
            public event EventHandler EditableChanged
            {
                add { }
                remove { }
            }

            public RecurrenceSchemaChanges? SchemaChanges => null;

            public Task<bool> IsRecurrentEventAsync() => Task.FromResult(false);
            public Task<bool> IsPersistedRecurrentEventAsync() => Task.FromResult(false);
            public Task<GUID> GetPeriodGuidAsync() => Task.FromResult((GUID)null);
        }
    }
}
