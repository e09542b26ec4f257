/*
 * Finds the ISO currency code for a field on a given data object, and lists the currency codes the
 * server may use.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Formatting.Currency
{
    public interface ICurrencyService
    {
        string GetCurrencyIsoCodeForField(IFieldDefinition fieldDefinition, ICoreDataObject coreDataObject);

        IReadOnlyCollection<string> GetPossibleServerCurrencyIsoCodes();
    }
}
