/*
 * Both methods read the session's settings on every call, so changed settings are seen without
 * rebuilding the service.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Formatting.Currency
{
    /// <summary>
    /// Currency codes from the session's server settings: a record's amounts are in the code of its
    /// object type's currency field, else in the server's default currency.
    /// </summary>
    public class CurrencyService : ICurrencyService
    {
        private readonly ISession _session;

        public CurrencyService(ISession session)
        {
            _session = session;
        }

        public string GetCurrencyIsoCodeForField(IFieldDefinition fieldDefinition, ICoreDataObject coreDataObject)
        {
            // A null record or a type without a currency field skips the lookup; a blank or
            // whitespace value also falls back, and the fallback is null when any settings level
            // is missing.
            var currencyFieldName = coreDataObject?.ObjectTypeDefinition?.CurrencyFieldName;
            var currencyCode = currencyFieldName != null ? coreDataObject[currencyFieldName].GetValue<string>() : null;

            return string.IsNullOrWhiteSpace(currencyCode)
                ? _session.Settings?.General?.CurrencySetting?.CurrencyCode
                : currencyCode;
        }

        public IReadOnlyCollection<string> GetPossibleServerCurrencyIsoCodes()
        {
            var availableCurrencies = _session.Settings?.Currency?.AvailableCurrencies;
            if (availableCurrencies == null)
            {
                return new string[0];
            }

            // Null or empty codes are dropped, and duplicates are removed with the default
            // case-sensitive string comparison.
            return availableCurrencies.Select(currency => currency.CurrencyCode).Where(code => !string.IsNullOrEmpty(code)).Distinct().ToList();
        }
    }
}
