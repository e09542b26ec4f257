/*
 * Exposes a virtual integer field on appointments that tells which of two monthly recurrence forms
 * applies: 0 when a day of the month is stored, and 1 when both a week position and a weekday flag
 * are set. A value written through SetValue is kept only as a temporary value on a saving data
 * object. GetValue returns that temporary value before deriving anything from the stored fields.
 * When there is no temporary value and neither pattern is set, the result is null.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class AppointmentRecurrenceMonthlyTypeFieldHandler : VirtualFieldHandler<int?>
    {
        public override ObjectTypeName ObjectTypeName
        {
            get { return ObjectTypeNames.Appointment; }
        }

        public override FieldName FieldName
        {
            get { return "RECURRENCEMONTHLYTYPE"; }
        }

        public override DependentDataReferences Dependencies
        {
            get { return DependentDataReferences.Empty; }
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.One;
            // The two choices are keyed 0 and 1, the same numbers that GetValue derives.
            fieldDefinition.PossibleValues = new PossibleValues(CreatePossibleValues());
            fieldDefinition.DisplayName = string.Empty;
        }

        private IEnumerable<IPossibleValue> CreatePossibleValues()
        {
            yield return new PossibleValue(0, Strings.RecurrenceMonthlyAt, null, null);
            yield return new PossibleValue(1, Strings.RecurrenceMonthlyEvery, null, null);
        }

        /// <summary>
        /// The checks run in order: a temporary int, then the week-position pattern, then the day
        /// of month. If both patterns are stored, the earlier check wins and the result is 1.
        /// </summary>
        protected override int? GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            var savingDataObject = dataObject as ISavingDataObject;
            if (savingDataObject != null)
            {
                var temporaryValue = savingDataObject.GetTemporaryValue(FieldName);
                // A temporary value that is null or not an int falls through, so the type is
                // derived from the stored fields.
                if (temporaryValue is int)
                {
                    return (int)temporaryValue;
                }
            }

            if (IsWeekIndexAndWeekDaySet(dataObject))
            {
                return 1;
            }

            var dayOfMonth = dataObject.GetField<int?>(FieldNames.Recurrence.DayOfMonth);
            if (dayOfMonth.HasValue)
            {
                return 0;
            }

            return null;
        }

        private bool IsWeekIndexAndWeekDaySet(IDataObject dataObject)
        {
            // Both groups need at least one true flag. For example, PerMonthSecond and
            // PerWeekFriday both true gives true, but PerMonthSecond alone gives false.
            return AnyTrue(
                dataObject,
                FieldNames.Recurrence.PerMonthFirst,
                FieldNames.Recurrence.PerMonthSecond,
                FieldNames.Recurrence.PerMonthThird,
                FieldNames.Recurrence.PerMonthFourth,
                FieldNames.Recurrence.PerMonthLast) && AnyTrue(
                    dataObject,
                    FieldNames.Recurrence.PerWeekMonday,
                    FieldNames.Recurrence.PerWeekTuesday,
                    FieldNames.Recurrence.PerWeekWednesday,
                    FieldNames.Recurrence.PerWeekThursday,
                    FieldNames.Recurrence.PerWeekFriday,
                    FieldNames.Recurrence.PerWeekSaturday,
                    FieldNames.Recurrence.PerWeekSunday,
                    FieldNames.Recurrence.PerWeekWorkday,
                    FieldNames.Recurrence.PerWeekAnyDay,
                    FieldNames.Recurrence.PerWeekWeekendDay);
        }

        private bool AnyTrue(IDataObject dataObject, params FieldName[] fieldNames)
        {
            // A missing or null flag counts as false through GetValueOrDefault, and Any stops at
            // the first true flag.
            return fieldNames.Any(fieldName => dataObject.GetField<bool?>(fieldName).GetValueOrDefault());
        }

        protected override void SetValue(IDataObject dataObject, IDependentFields dependentFields, int? value)
        {
            var savingDataObject = dataObject as ISavingDataObject;
            if (savingDataObject != null)
            {
                // On any other data object the value is dropped, so a later GetValue derives it
                // again from the stored fields.
                savingDataObject.SetTemporaryValue(FieldName, value);
            }
        }
    }
}
