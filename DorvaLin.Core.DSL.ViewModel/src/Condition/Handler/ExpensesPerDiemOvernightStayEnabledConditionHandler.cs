/*
 * Decides whether an overnight stay can be chosen for a per-diem expense. Manual calculation turns
 * it on outright. Otherwise an internal billing timestamp blocks it, and the trip must run from
 * one calendar day into the next, end after midnight, and be in a country whose name resolves to
 * the ISO code DE. The injected country repository supplies that name-to-code lookup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DorvaLin.Core.Base.Resource.Countries;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    [HandlerForCondition("de.zaldetor.garritor.app.expenses.conditions.OvernightStayEnabledCondition")]
    public class ExpensesPerDiemOvernightStayEnabledConditionHandler : FieldListeningConditionHandlerBase
    {
        private readonly ICountryRepository _countryRepository;

        /// <summary>
        /// Every field read below is listed here, including Start, End and Country, which only the
        /// overnight check uses.
        /// </summary>
        protected override IEnumerable<FieldName> Fields { get; } = new[]
                                                                    {
                                                                        FieldNames.Expenses.Start,
                                                                        FieldNames.Expenses.End,
                                                                        FieldNames.Expenses.Country,
                                                                        FieldNames.Expenses.CalculateManually,
                                                                        FieldNames.Expenses.InternalBilledTimestamp
                                                                    };

        public ExpensesPerDiemOvernightStayEnabledConditionHandler(ICountryRepository countryRepository)
        {
            _countryRepository = countryRepository;
        }

        protected override bool CalculateConditionResult(ICoreDataObject dataObject, IProgressTracker progressTracker)
        {
            if (dataObject == null)
                return false;

            var calculatedManually = dataObject[FieldNames.Expenses.CalculateManually]?.GetValue<bool?>();
            // Manual calculation takes precedence, and the internal billing timestamp is not
            // looked at in that case.
            if (calculatedManually.GetValueOrDefault())
                return true;

            var internalBilledTimestampSet = dataObject[FieldNames.Expenses.InternalBilledTimestamp]?.GetValue<DateTime?>() != null;

            return !internalBilledTimestampSet && IsOvernightStayEnabled(dataObject);
        }

        private bool IsOvernightStayEnabled(ICoreDataObject dataObject)
        {
            var start = dataObject[FieldNames.Expenses.Start]?.GetValue<DateTime?>();
            var end = dataObject[FieldNames.Expenses.End]?.GetValue<DateTime?>();
            var country = dataObject[FieldNames.Expenses.Country]?.GetValue<string>();

            // Any missing date or an empty country name means no overnight stay.
            if ((start == null) || (end == null) || string.IsNullOrEmpty(country))
                return false;

            // The boolean result of the lookup is not consulted; only an isoCode equal to "DE"
            // counts.
            _countryRepository.TryGetIsoCodeFromCountryName(country, out string isoCode);
            var isGermany = "DE".Equals(isoCode);
            // Only calendar dates are compared: a start at 18:00 on one day and an end at 09:00 on
            // the next gives true, while an end two days later gives false.
            var isNextDay = end.Value.Date == start.Value.Date.AddDays(1);
            // An end exactly at 00:00 on the next day, as judged by DateTimeUtils.IsAtMidnight,
            // fails this check.
            var isNotMidnight = !DateTimeUtils.IsAtMidnight(end.Value);

            return isGermany && isNextDay && isNotMidnight;
        }
    }
}
