/*
 * Supplies the recurrence week-index suggestion field: a monthly-recurrence display label, a
 * single-choice cardinality, and five suggestion labels, each paired with a per-month recurrence
 * field name. The base handler reads those pairs through the CreateSuggestionToFieldMappings
 * override.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
	[VirtualFieldHandler]
	public class AppointmentRecurrenceWeekIndexSuggestionsFieldHandler
		: AppointmentRecurrenceBoolFieldMappingSuggestionsFieldHandler
	{
		public override FieldName FieldName => new FieldName("RECURRENCEWEEKINDEX_SUGGESTIONS");

		public override void ExtendFieldDefinition(FieldDefinition fieldDefinition,
			ObjectTypeDefinition objectTypeDefinition)
		{
			base.ExtendFieldDefinition(fieldDefinition, objectTypeDefinition);

			// These are set after the base call, so they replace anything the base assigned to the
			// display name or cardinality.
			fieldDefinition.DisplayName = Strings.RecurrenceMonthlyEvery;
			fieldDefinition.PossibleValueCardinality = SelectionValueListFieldType.PossibleValueCardinality.One;
		}

		/// <summary>
		/// The pairs are yielded lazily and always in the same order: first through fourth week,
		/// then last week. Each label comes from localized resources.
		/// </summary>
		protected override IEnumerable<KeyValuePair<string, FieldName>> CreateSuggestionToFieldMappings()
		{
			yield return
				new KeyValuePair<string, FieldName>(Strings.RecurrenceFirstWeek, FieldNames.Recurrence.PerMonthFirst);
			yield return
				new KeyValuePair<string, FieldName>(Strings.RecurrenceSecondWeek, FieldNames.Recurrence.PerMonthSecond);
			yield return
				new KeyValuePair<string, FieldName>(Strings.RecurrenceThirdWeek, FieldNames.Recurrence.PerMonthThird);
			yield return
				new KeyValuePair<string, FieldName>(Strings.RecurrenceFourthWeek, FieldNames.Recurrence.PerMonthFourth);
			yield return
				new KeyValuePair<string, FieldName>(Strings.RecurrenceLastWeek, FieldNames.Recurrence.PerMonthLast);
		}
	}
}
