/*
 * Keeps the barcode scanner and NFC reader it is constructed with and passes them to a new
 * WebAppInputDevices on each Create call, so every instance it creates shares the same underlying
 * device objects.
 */
using DorvaLin.Core.Framework.Common.Devices.Barcode;
using DorvaLin.Core.Framework.Common.Devices.Nfc;

namespace DorvaLin.Core.Framework.WebApp.InputDevices
{
    public class WebAppInputDevicesFactory : IWebAppInputDevicesFactory
    {
        private readonly IBarcodeScanner _barcodeScanner;
        private readonly INfcReader _nfcReader;

        #region Construction

        public WebAppInputDevicesFactory(IBarcodeScanner barcodeScanner, INfcReader nfcReader)
        {
            _barcodeScanner = barcodeScanner;
            _nfcReader = nfcReader;
        }

        #endregion

        #region Methods

        public IWebAppInputDevices Create()
        {
            return new WebAppInputDevices(_barcodeScanner, _nfcReader);
        }

        #endregion
    }
}
