/*
 * Offers a single-choice list of suggested weekly intervals linked to the stored
 * PeriodSchemaDistinct field. This class supplies only the field name, the target field and four
 * key and label pairs. The base class turns those pairs into possible values and links the choice
 * to the target.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class AppointmentRecurrencePeriodSchemaDistinctWeeklySuggestionsFieldHandler : AppointmentRecurrenceSuggestionFieldHandlerBase
    {
        public override FieldName FieldName
        {
            get { return "PERIODSCHEMEDISTINCT_WEEKLY_SUGGESTIONS"; }
        }

        /// <summary>
        /// This is the same target as the monthly suggestions, so both lists edit the one
        /// PeriodSchemaDistinct value.
        /// </summary>
        protected override FieldName TargetFieldName
        {
            get { return FieldNames.Recurrence.PeriodSchemaDistinct; }
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            base.ExtendFieldDefinition(fieldDefinition, objectTypeDefinition);
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.One;
        }

        /// <summary>
        /// The keys run from 1 to 4 in this order. Key 4 uses the same label as in the monthly
        /// list, while keys 1 to 3 use week labels.
        /// </summary>
        protected override IEnumerable<KeyValuePair<int, string>> CreatePossibleValues()
        {
            yield return new KeyValuePair<int, string>(1, Strings.RecurrenceEveryWeek);
            yield return new KeyValuePair<int, string>(2, Strings.RecurrenceEverySecondWeek);
            yield return new KeyValuePair<int, string>(3, Strings.RecurrenceEveryThirdWeek);
            yield return new KeyValuePair<int, string>(4, Strings.RecurrenceOtherFrequency);
        }
    }
}
