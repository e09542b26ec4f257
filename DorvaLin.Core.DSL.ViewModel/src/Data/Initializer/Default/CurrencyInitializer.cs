/*
 * Sets a new data object's currency field to the currency code from the session's general
 * settings. The right check and assignment are handed to CoreFieldUtils.CheckRightAndSetValue.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default
{
    public class CurrencyInitializer : IDataObjectInitializer
    {
        private readonly ISession _session;

        public CurrencyInitializer(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Work is synchronous, so every path returns an already completed task.
        /// </summary>
        public Task InitializeDataObjectAsync(ICoreDataObject coreDataObject,
            IDataObjectInitializationParameters initializationParameters)
        {
            var currencyFieldName = coreDataObject.ObjectTypeDefinition.CurrencyFieldName;
            var currencyCode = _session.Settings.General.CurrencySetting?.CurrencyCode;

            // A null or empty code or field name skips the object, but a whitespace-only code
            // would still pass.
            if (string.IsNullOrEmpty(currencyCode) || string.IsNullOrEmpty(currencyFieldName))
            {
                return Task.CompletedTask;
            }

            CoreFieldUtils.CheckRightAndSetValue(coreDataObject[currencyFieldName],
                _session.Settings.General.CurrencySetting?.CurrencyCode);

            return Task.CompletedTask;
        }
    }
}
