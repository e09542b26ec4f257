/*
 * Rewires mass data context items in the event and registration apps once object types are loaded.
 * In each event form whose primary context entry is an Event data object, every Appointment mass
 * data entry is replaced under the same name. The replacement is a link mass data item that
 * reaches appointments from the primary event and keeps only those flagged as part of an event. In
 * registration forms whose primary entry is an EventRegistration data object, each
 * EventRegistration mass data item goes to ModifyRegistrationContextItem together with the primary
 * entry's name and the registration type definition. Each pass stops early when its app or object
 * type is undefined.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;
using LorleRix.Backend.Server;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
    [DefinitionModifier]
    public partial class EventContextItemModifier : DefinitionModifierBase
    {
        private readonly IServerFeatureSet _serverFeatureSet;

        public EventContextItemModifier(IServerFeatureSet serverFeatureSet)
        {
            _serverFeatureSet = serverFeatureSet;
        }

        public override void OnObjectTypesLoaded(ICraftyAppDefinitions craftyAppDefinitions, ICraftyObjectTypeDefinitions craftyObjectTypeDefinitions)
        {
            base.OnObjectTypesLoaded(craftyAppDefinitions, craftyObjectTypeDefinitions);

            ModifyEventToEventAppointmentContextItems(craftyAppDefinitions, craftyObjectTypeDefinitions);
            ModifyEventRegistrationToAppointmentRegistrationContextItems(craftyAppDefinitions, craftyObjectTypeDefinitions);
        }

        private void ModifyEventToEventAppointmentContextItems(
            ICraftyAppDefinitions craftyAppDefinitions, ICraftyObjectTypeDefinitions craftyObjectTypeDefinitions)
        {
            // The Appointment type definition only gates the rewrite; the form loop does not use
            // it.
            if (!craftyAppDefinitions.InApps.TryGetValue("smartdesign.event",
                    out var eventInAppDefinition)
                || !craftyObjectTypeDefinitions.ObjectTypeDefinitions
                    .TryGetValue(ObjectTypeNames.Appointment, out var appointmentObjectDefinition))
            {
                return;
            }


            var formDefinitions = eventInAppDefinition.Forms?.Values;
            // A null Forms dictionary is treated as an empty one.
            foreach (var formDefinition in formDefinitions ?? Enumerable.Empty<FormDefinition>())
            {
                ModifyAppointmentContextItems(formDefinition);
            }
        }

        private void ModifyAppointmentContextItems(FormDefinition formDefinition)
        {
            // Forms without a context, or whose primary entry is not an Event data object, are
            // left alone.
            if (formDefinition.Context == null || !TryGetDataObjectContextItemDefinition(
                    formDefinition.Context, ObjectTypeNames.Event, out var dataObjectContextItemName,
                    out var dataObjectContextItemDefinition))
            {
                return;
            }

            // ToArray takes a snapshot because the loop below removes and adds entries in the same
            // context.
            var massDataContextItemDefinitionEntries = formDefinition.Context.Entries
                .Where(entry => entry.Item is DataObjectMassDataContextItemDefinition item &&
                                item.ObjectType.Name == ObjectTypeNames.Appointment).ToArray();
            foreach (var contextItemDefinitionEntry in massDataContextItemDefinitionEntries)
            {
                formDefinition.Context.Remove(contextItemDefinitionEntry);
                var newContextItemDefinition = CreateLinkMassDataDefinition(dataObjectContextItemName,
                    dataObjectContextItemDefinition,
                    (DataObjectMassDataContextItemDefinition)contextItemDefinitionEntry.Item);
                formDefinition.Context.Add(contextItemDefinitionEntry.Name, newContextItemDefinition);
            }
        }

        private ContextItemDefinition CreateLinkMassDataDefinition(string dataObjectContextItemName,
            DataObjectContextItemDefinition dataObjectContextItemDefinition,
            DataObjectMassDataContextItemDefinition existingContextItemDefinition)
        {
            var filter = new BooleanComparisonFilter(FieldNames.Appointment.IsPartOfEvent,
                ComparisonOperator.Equal, true);
            // The IsPartOfEvent filter is ANDed onto any existing filter. With an existing filter
            // F, the query becomes And(F, IsPartOfEvent = true). With no query or no filter, it is
            // the boolean filter alone.
            var computedFilter =
                existingContextItemDefinition.Query?.Filter == null
                    ? filter
                    : new LogicFilter(LogicFilterType.And, existingContextItemDefinition.Query.Filter, filter);

            // The source is the primary event entry, and the target is the appointment type of the
            // replaced item. Summary, ordering and team filter are carried over; ordering and team
            // filter are null when the old item had no query.
            return new LinkMassDataContextItemDefinition()
            {
                SourceContextItemName = dataObjectContextItemName,
                SourceObjectType = dataObjectContextItemDefinition.ObjectType,
                TargetObjectType = existingContextItemDefinition.ObjectType,
                Attributes = new[] { "EV_APPOINTMENT" },
                Summary = existingContextItemDefinition.Summary,
                Query = new ContextItemQueryDefinition(
                    computedFilter,
                    existingContextItemDefinition.Query?.OrderBy,
                    existingContextItemDefinition.Query?.TeamFilter)
            };
        }

        /// <summary>
        /// Concatenates the table name into a fixed TEAMFILTER expression. For tableName "T", the
        /// result starts with "TEAMFILTER(T; ", followed by the fixed list and a closing
        /// parenthesis.
        /// </summary>
        internal static string CreateTeamFilterExpression(
            string tableName) { return "TEAMFILTER(" + tableName + "; ZALDETORExternalAccess,ZALDETORPublicRecords,ZALDETORLoggedInUser)"; }

        private void ModifyEventRegistrationToAppointmentRegistrationContextItems(
            ICraftyAppDefinitions craftyAppDefinitions, ICraftyObjectTypeDefinitions craftyObjectTypeDefinitions)
        {
            if (!craftyAppDefinitions.InApps.TryGetValue("smartdesign.registration",
                    out var registrationInAppDefinition)
                || !craftyObjectTypeDefinitions.ObjectTypeDefinitions.TryGetValue(ObjectTypeNames.EventRegistration,
                    out var registrationObjectDefinition))
            {
                return;
            }


            var formDefinitions = registrationInAppDefinition.Forms?.Values;
            // A null Forms dictionary is treated as empty, and each form receives the registration
            // type definition fetched above.
            foreach (var formDefinition in formDefinitions ?? Enumerable.Empty<FormDefinition>())
            {
                ModifyRegistrationContextItems(formDefinition, registrationObjectDefinition);
            }
        }

        private void ModifyRegistrationContextItems(FormDefinition formDefinition,
            IObjectTypeDefinition registrationObjectTypeDefinition)
        {
            // A form needs a context whose primary entry is an EventRegistration data object;
            // other forms are skipped.
            if (formDefinition.Context == null || !TryGetDataObjectContextItemDefinition(
                    formDefinition.Context, ObjectTypeNames.EventRegistration, out var dataObjectContextItemName,
                    out var dataObjectContextItemDefinition))
            {
                return;
            }

            // Unlike the event pass, this collects items rather than entries, and the items stay
            // in the context. ToArray fixes the set before each one is handed on.
            var massDataContextItemDefinitions = formDefinition.Context.Entries.Select(entry => entry.Item)
                .OfType<DataObjectMassDataContextItemDefinition>()
                .Where(item => item.ObjectType.Name == ObjectTypeNames.EventRegistration)
                .ToArray();

            foreach (var massDataContextItemDefinition in massDataContextItemDefinitions)
            {
                ModifyRegistrationContextItem(massDataContextItemDefinition, dataObjectContextItemName, registrationObjectTypeDefinition);
            }
        }
        
        private string GetCanceledAndConfirmedRegistrationState(
            IObjectTypeDefinition registrationObjectTypeDefinition)
        {
            // Returns an empty string when the type has no RegistrationState field.
            if (!registrationObjectTypeDefinition.Fields.TryGetValue(FieldNames.EventRegistration.RegistrationState,
                out var registrationStateField))
            {
                return string.Empty;
            }

            // The state is the database value of the last entry in PossibleValues, so the result
            // depends on their order. A null list, an empty list or a null value all give an empty
            // string.
            return registrationStateField.PossibleValues?.LastOrDefault()?.GetDatabaseValue<string>() ?? string.Empty;
        }


        /// <summary>
        /// Looks only at the first entry flagged Primary. The out values stay null whenever false
        /// is returned.
        /// </summary>
        private bool TryGetDataObjectContextItemDefinition(ContextDefinition contextDefinition,
            ObjectTypeName requiredObjectTypeName,
            out string dataObjectContextItemName,
            out DataObjectContextItemDefinition dataObjectContextItemDefinition)
        {
            dataObjectContextItemName = null;
            dataObjectContextItemDefinition = null;
            var eventObjectContextEntryDefinition =
                contextDefinition.Entries.FirstOrDefault(entry => entry.Primary);

            // Fails when no entry is primary, when the primary item is not a data object context
            // item, or when its object type name differs from the required one.
            if (eventObjectContextEntryDefinition == null ||
                !(eventObjectContextEntryDefinition.Item is DataObjectContextItemDefinition
                    objectContextItemDefinition) ||
                (objectContextItemDefinition.ObjectType.Name != requiredObjectTypeName))
            {
                return false;
            }

            dataObjectContextItemName = eventObjectContextEntryDefinition.Name;
            dataObjectContextItemDefinition = objectContextItemDefinition;

            return true;
        }
    }
}
