/*
 * Exposes a barcode scanner to the web page as an input device of type "BarcodeScanner". The
 * interop method "scan" forwards to the wrapped IBarcodeScanner, asking for every barcode format,
 * and returns the string the scanner yields. A scanner exception that carries a DisplayMessage is
 * rethrown as a plain Exception whose message joins Message and DisplayMessage, so that detail
 * reaches the page; other scanner exceptions propagate unchanged.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Devices.Barcode;
using DorvaLin.Core.Framework.WebApp.Interop;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.Framework.WebApp.InputDevices.Barcode
{
    public class WebAppBarcodeScanner : IWebAppInputDevice, IWebAppAutoInteropObject
    {
        public const string InputType = "BarcodeScanner";

        private readonly IBarcodeScanner _barcodeScanner;

        #region Construction

        public WebAppBarcodeScanner(IBarcodeScanner barcodeScanner)
        {
            _barcodeScanner = barcodeScanner;
        }

        #endregion

        #region Methods

        [WebAppInteropObjectMethod("scan")]
        public async Task<string> ScanAsync()
        {
            try
            {
                return await _barcodeScanner.ScanAsync(BarcodeFormat.All);
            }
            catch (BarcodeScannerException scannerException)
            {
                // Default framework exceptions don't contain exstensive error information indicating the exact error reason being encoded in the DisplayMessage.
                if (!string.IsNullOrEmpty(scannerException.DisplayMessage))
                {
                    // For example, Message "Scan failed" with DisplayMessage "Timeout" becomes the
                    // message "Scan failed: Timeout".
                    throw new Exception(scannerException.Message + ": " + scannerException.DisplayMessage);
                }
                // Bare throw rethrows the same exception and keeps its original stack trace.
                throw;
            }
        }

        #endregion

        #region IWebAppInputDevice members

        public string Type { get { return InputType; } }

        #endregion
    }
}
