/*
 * Builds the default description for expense records on the Open backend as a comma-separated list
 * of parts: a date or date range, the user name, and a translated label for the expense type.
 * ExtendFieldDefinition caches the in-app definition whose translations supply the type labels, so
 * it has to run before values are read. Until it does, or if the lookup fails, the label is empty.
 * GetDescriptionValues yields the parts lazily, and GetValue drops null and empty ones before
 * joining, so a missing part never leaves a stray separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;

using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;

using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Open)]
    public class ExpensesDescriptionFieldHandlerOpen : ComputedFieldHandler<string>
    {
        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
        private readonly IDateFormatter _dateFormatter;
        /// <summary>
        /// Set only by ExtendFieldDefinition and stays null when the app has no in-app definition;
        /// GetInAppTranslation treats null as having no translations.
        /// </summary>
        private InAppDefinition _inAppDefinition;

        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Expenses;

        public override FieldName FieldName => FieldNames.DefaultDescription;

        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
            FieldNames.Expenses.BasicType,
            FieldNames.Expenses.Date,
            FieldNames.Expenses.Start,
            FieldNames.Expenses.End,
            FieldNames.Expenses.ItdUserName);

        public ExpensesDescriptionFieldHandlerOpen(IInAppDefinitionRepository inAppDefinitionRepository, IDateFormatter dateFormatter)
        {
            _inAppDefinitionRepository = inAppDefinitionRepository;
            _dateFormatter = dateFormatter;
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            // A failed lookup leaves any definition cached earlier in place instead of clearing
            // it.
            if (_inAppDefinitionRepository.TryGetInApp(objectTypeDefinition.AppId, out var inAppDefinition))
            {
                _inAppDefinition = inAppDefinition;
            }
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // Example: a per-diem with start, end and user but no matching translation gives
            // "<formatted range>, user1", because the empty label is filtered out.
            return string.Join(", ", GetDescriptionValues(dependentFields).Where(value => !string.IsNullOrEmpty(value)));
        }

        private IEnumerable<string> GetDescriptionValues(IDependentFields dependentFields)
        {
            var start = dependentFields.GetValue<DateTime?>(FieldNames.Expenses.Start);
            var end = dependentFields.GetValue<DateTime?>(FieldNames.Expenses.End);
            var date = dependentFields.GetValue<DateTime?>(FieldNames.Expenses.Date);
            var type = GetExpensesType(dependentFields);

            // Only a per-diem with both start and end shows a range. Any other type, or a per-diem
            // missing either bound, falls back to the single date, and with no date no date part
            // is yielded at all.
            if (type == ExpensesType.PerDiem && start.HasValue && end.HasValue)
            {
                yield return FormatInterval(start, end);
            }
            else if (date.HasValue)
            {
                yield return FormatDate(date);
            }

            // The user and the type label are yielded even when null or empty; the filter in
            // GetValue removes them.
            yield return dependentFields.GetValue<string>(FieldNames.Expenses.ItdUserName);
            yield return GetExpensesTypeDisplayValue(type);
        }

        private ExpensesType? GetExpensesType(IDependentFields dependentFields)
        {
            var type = dependentFields.GetValue<string>(FieldNames.Expenses.BasicType);

            // An empty basic type becomes null, which GetExpensesTypeDisplayValue maps to an empty
            // label.
            return string.IsNullOrEmpty(type) ? (ExpensesType?)null : ExpensesUtilOpen.GetExpensesType(type);
        }

        private string FormatInterval(DateTime? start, DateTime? end)
        {
            return _dateFormatter.FormatInterval(start, end, dateOnly: true);
        }

        private string FormatDate(DateTime? date)
        {
            return _dateFormatter.FormatDateTime(date, DateTimeFormatOption.DateOnly, DateTimeFormatLength.Long);
        }

        private string GetExpensesTypeDisplayValue(ExpensesType? type)
        {
            switch (type)
            {
                case ExpensesType.Receipt:
                    return GetInAppTranslation("RECEIPT_EXPENSES");
                case ExpensesType.LumpSum:
                    return GetInAppTranslation("LUMP_SUM_EXPENSES");
                case ExpensesType.Travel:
                    return GetInAppTranslation("TRAVEL_EXPENSES");
                case ExpensesType.PerDiem:
                    return GetInAppTranslation("PER_DIEM_EXPENSES");
                // Null and any unlisted type give an empty label, which GetValue then drops.
                default:
                    return string.Empty;
            }
        }

        private string GetInAppTranslation(string key)
        {
            // A missing key also yields an empty string rather than throwing.
            return _inAppDefinition?.Translations != null && _inAppDefinition.Translations.TryGetValue(key, out var translation) ? translation : string.Empty;
        }
    }
}
