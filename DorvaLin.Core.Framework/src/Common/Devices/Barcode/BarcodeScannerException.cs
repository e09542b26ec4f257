using System;

namespace DorvaLin.Core.Framework.Common.Devices.Barcode
{
    /// <summary>
    /// A barcode scan that failed; DisplayMessage tells the user why (it may be empty).
    /// </summary>
    public class BarcodeScannerException : Exception
    {
        public BarcodeScannerException(string displayMessage, Exception innerException = null)
            : base("Barcode scanning failed", innerException)
        {
            DisplayMessage = displayMessage;
        }

        public string DisplayMessage { get; }
    }
}
