/*
 * Opens the card scanner app, opens its store page, or reports whether it is installed, all
 * through ISystemServices using ids from IStoreIdProvider. The id properties ask the provider on
 * every access, so no id is cached. OpenCardScanner serializes the whole parameter object with
 * Json.NET into a FileOpeningParameters string before opening the app.
 */
using Newtonsoft.Json;
using DorvaLin.Core.Base.Setting.Value;
using DorvaLin.Core.DSL.ViewModel.Service;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.VCard
{
    public class CardScannerOpeningService : ICardScannerOpeningService
    {
        #region Fields

        private readonly ISystemServices _systemServices;
        private readonly IStoreIdProvider _storeIdProvider;

        #endregion

        #region Properties

        /// <summary>
        /// Read afresh on each use, so a changed provider result applies on the next call.
        /// </summary>
        private string CardScannerAppId => _storeIdProvider.GetCardScannerAppId();

        private string CardScannerStoreId => _storeIdProvider.GetCardScannerStoreId();

        #endregion


        #region Constructors

        public CardScannerOpeningService(ISystemServices systemServices, IStoreIdProvider storeIdProvider)
        {
            _systemServices = systemServices;
            _storeIdProvider = storeIdProvider;
        }

        #endregion

        #region Methods

        public void OpenCardScanner(CardScannerOpeningParameters cardScannerOpeningParameters)
        {
            // A null parameter object is serialized by Json.NET as the text null.
            var openingParameter = new FileOpeningParameters
            {
                Parameter = JsonConvert.SerializeObject(cardScannerOpeningParameters)
            };
            _systemServices.OpenApp(CardScannerAppId, openingParameter);
        }

        public void OpenCardScannerInStore()
        {
            _systemServices.OpenStoreForApp(CardScannerStoreId);
        }

        #endregion

        #region ICardScannerOpeningService implementation

        public bool IsCardScannerInstalled => _systemServices.IsAppInstalled(CardScannerAppId);

        #endregion
    }
}
