/*
 * Produces a formatted string of an expense's start for the Gw backend. Per-diem expenses show
 * both date and time, and every other type shows only the date; both use the long length of the
 * injected date formatter. The expense type is read from dependent fields through the shared Gw
 * helper. The field takes its title from the Start field whenever the object type defines one.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;

using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Gw)]
    public class ExpensesStartDateStringFieldHandlerGw : ComputedFieldHandler<string>
    {
        private readonly IDateFormatter _dateFormatter;

        public override ObjectTypeName ObjectTypeName { get; } = ObjectTypeNames.Expenses;

        public override FieldName FieldName { get; } = FieldNames.Expenses.StartDateString;

        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
            FieldNames.Expenses.Start,
            FieldNames.Expenses.ExpensesType);

        public ExpensesStartDateStringFieldHandlerGw(IDateFormatter dateFormatter)
        {
            _dateFormatter = dateFormatter;
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            var start = dependentFields.GetValue<System.DateTime?>(FieldNames.Expenses.Start);

            // A missing start gives null rather than an empty string.
            if (!start.HasValue)
            {
                return null;
            }

            // Example: a per-diem starting at 08:30 shows the date and the time, while a receipt
            // on the same day shows only the date.
            var format = UseDateTimeFormat(dependentFields)
                ? DateTimeFormatOption.Complete
                : DateTimeFormatOption.DateOnly;

            return _dateFormatter.FormatDateTime(start, format, DateTimeFormatLength.Long);
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            // The base call runs first so that the copied Start title replaces whatever it set; if
            // Start is not defined, the base result stays.
            base.ExtendFieldDefinition(fieldDefinition, objectTypeDefinition);

            // overriden in order to get the Display Name from Start field.

            if (objectTypeDefinition.Fields.TryGetValue(FieldNames.Expenses.Start, out var field))
            {
                fieldDefinition.DisplayName = field.DisplayName;
            }
        }

        private bool UseDateTimeFormat(IDependentFields dependentFields)
        {
            var type = ExpensesUtilGw.GetExpensesTypeFromDependentFields(dependentFields);

            return type == ExpensesType.PerDiem;
        }
    }
}
