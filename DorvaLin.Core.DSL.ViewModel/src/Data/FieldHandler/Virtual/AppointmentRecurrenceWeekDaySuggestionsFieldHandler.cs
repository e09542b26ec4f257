/*
 * Defines a suggestion field for appointment recurrence that maps ten labels onto boolean flag
 * fields: seven single weekdays and three grouped day kinds. The label-to-field pairs are supplied
 * through the CreateSuggestionToFieldMappings override of the base handler. ExtendFieldDefinition
 * runs the base setup first, then sets its own display name and cardinality.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    /// <summary>
    /// Single-choice list for which day a monthly or yearly recurrence falls on, including grouped
    /// days.
    /// </summary>
    [VirtualFieldHandler]
    public class AppointmentRecurrenceWeekDaySuggestionsFieldHandler : AppointmentRecurrenceBoolFieldMappingSuggestionsFieldHandler
    {
        /// <summary>
        /// Distinct from PERWEEK_SUGGESTIONS, although both handlers map onto the same weekday flag
        /// fields.
        /// </summary>
        public override FieldName FieldName => (FieldName) "RECURRENCEWEEKDAY_SUGGESTIONS";

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            // Must run first, because the assignments below then replace any display name or
            // cardinality the base set.
            base.ExtendFieldDefinition(fieldDefinition, objectTypeDefinition);

            fieldDefinition.DisplayName = Strings.RecurrenceOnTheWeekDay;
            // OneOnly because exactly one day kind applies, unlike the multi-select per-week
            // handler.
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.One;
        }

        /// <summary>
        /// Yields ten pairs; the seven single days target the same PerWeekMonday to PerWeekSunday
        /// flags as the multi-select per-week handler, while the last three are found only here.
        /// </summary>
        protected override IEnumerable<KeyValuePair<string, FieldName>> CreateSuggestionToFieldMappings()
        {
            yield return new KeyValuePair<string, FieldName>(Strings.WeekdayMonday, FieldNames.Recurrence.PerWeekMonday);
            yield return new KeyValuePair<string, FieldName>(Strings.WeekdayTuesday, FieldNames.Recurrence.PerWeekTuesday);
            yield return new KeyValuePair<string, FieldName>(Strings.WeekdayWednesday, FieldNames.Recurrence.PerWeekWednesday);
            yield return new KeyValuePair<string, FieldName>(Strings.WeekdayThursday, FieldNames.Recurrence.PerWeekThursday);
            yield return new KeyValuePair<string, FieldName>(Strings.WeekdayFriday, FieldNames.Recurrence.PerWeekFriday);
            yield return new KeyValuePair<string, FieldName>(Strings.WeekdaySaturday, FieldNames.Recurrence.PerWeekSaturday);
            yield return new KeyValuePair<string, FieldName>(Strings.WeekdaySunday, FieldNames.Recurrence.PerWeekSunday);
            // Grouped choices map to their own flag fields rather than setting the individual
            // weekday flags.
            yield return new KeyValuePair<string, FieldName>(Strings.RecurrenceMondayToFriday, FieldNames.Recurrence.PerWeekWorkday);
            // Any day and weekend day also have flags of their own, and neither appears in the
            // per-week handler's mappings.
            yield return new KeyValuePair<string, FieldName>(Strings.RecurrenceAnyDay, FieldNames.Recurrence.PerWeekAnyDay);
            yield return new KeyValuePair<string, FieldName>(Strings.RecurrenceWeekendDay, FieldNames.Recurrence.PerWeekWeekendDay);
        }
    }
}
