/*
 * Offers a single-choice list of suggested monthly intervals linked to the stored
 * PeriodSchemaDistinct field. This class supplies only the field name, the target field and four
 * key and label pairs. The base class decides how those pairs become possible values and how a
 * choice reaches the target.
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
    public class AppointmentRecurrencePeriodSchemaDistinctMonthlySuggestionsFieldHandler : AppointmentRecurrenceSuggestionFieldHandlerBase
    {
        public override FieldName FieldName
        {
            get { return "PERIODSCHEMEDISTINCT_MONTHLY_SUGGESTIONS"; }
        }

        protected override FieldName TargetFieldName
        {
            get { return FieldNames.Recurrence.PeriodSchemaDistinct; }
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            base.ExtendFieldDefinition(fieldDefinition, objectTypeDefinition);
            // This is set after the base call, so single-choice cardinality replaces whatever the
            // base assigned.
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.One;
        }

        /// <summary>
        /// The keys run from 1 to 4 in this order. The labels are localized strings, and key 4 uses
        /// the same label as in the weekly suggestions.
        /// </summary>
        protected override IEnumerable<KeyValuePair<int, string>> CreatePossibleValues()
        {
            yield return new KeyValuePair<int, string>(1, Strings.RecurrenceEveryMonth);
            yield return new KeyValuePair<int, string>(2, Strings.RecurrenceEverySecondMonth);
            yield return new KeyValuePair<int, string>(3, Strings.RecurrenceEveryThirdMonth);
            yield return new KeyValuePair<int, string>(4, Strings.RecurrenceOtherFrequency);
        }
    }
}
