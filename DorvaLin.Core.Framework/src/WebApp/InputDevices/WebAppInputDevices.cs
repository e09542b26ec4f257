/*
 * Entry point the web page uses to obtain input devices. devicesSupported always reports true, and
 * getDevice returns a new wrapper for the requested type, but only after checking that the
 * underlying device is available. The accepted type strings equal the InputType constants of
 * WebAppBarcodeScanner and WebAppNfcReader.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Devices.Barcode;
using DorvaLin.Core.Framework.Common.Devices.Nfc;
using DorvaLin.Core.Framework.WebApp.InputDevices.Barcode;
using DorvaLin.Core.Framework.WebApp.InputDevices.Nfc;
using DorvaLin.Core.Framework.WebApp.Interop;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.Framework.WebApp.InputDevices
{
    public class WebAppInputDevices : IWebAppInputDevices
    {
        private readonly IBarcodeScanner _barcodeScanner;
        private readonly INfcReader _nfcReader;

        #region Construction

        public WebAppInputDevices(IBarcodeScanner barcodeScanner, INfcReader nfcReader)
        {
            _barcodeScanner = barcodeScanner;
            _nfcReader = nfcReader;
        }

        #endregion

        #region Properties

        [WebAppInteropObjectProperty("devicesSupported")]
        public bool DevicesSupported { get { return true; } }

        #endregion

        #region Methods

        [WebAppInteropObjectMethod("getDevice")]
        public async Task<IWebAppInputDevice> GetDeviceAsync(string type)
        {
            // Matching is exact and case-sensitive; an unknown type, null, or a known type whose
            // device is unavailable all fall through to the ArgumentException below.
            switch (type)
            {
                case "BarcodeScanner":
                    // Barcode availability is awaited, while NFC availability is read from a
                    // synchronous property.
                    if (await _barcodeScanner.IsAvailableAsync())
                    {
                        return new WebAppBarcodeScanner(_barcodeScanner);
                    }
                    break;
                case "NFCReader":
                    if (_nfcReader.Available)
                    {
                        return new WebAppNfcReader(_nfcReader);
                    }
                    break;
            }
            throw new ArgumentException("Device with type '" + type + "' is not supported.");
        }

        #endregion
    }
}
