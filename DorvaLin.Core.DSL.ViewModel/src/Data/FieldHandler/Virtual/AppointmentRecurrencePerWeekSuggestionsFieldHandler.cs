/*
 * Presents the seven weekday recurrence flags of an appointment as one multi-select suggestion
 * field. Each weekday label is paired with the per-week field that holds that day's flag, and the
 * base class receives these pairs through CreateSuggestionToFieldMappings.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class AppointmentRecurrencePerWeekSuggestionsFieldHandler : AppointmentRecurrenceBoolFieldMappingSuggestionsFieldHandler
    {
        public override FieldName FieldName => (FieldName) "PERWEEK_SUGGESTIONS";

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            // The base call runs first, so the display name and cardinality set below replace
            // anything it assigns.
            base.ExtendFieldDefinition(fieldDefinition, objectTypeDefinition);

            fieldDefinition.DisplayName = Strings.RecurrenceWeekDay;
            // OneToN lets several weekdays be chosen at once, for example Monday and Thursday for
            // a twice-weekly series.
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.OneToN;
        }

        /// <summary>
        /// Pairs are produced in Monday-to-Sunday order, and each label maps to exactly one
        /// per-week field.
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
        }
    }
}
