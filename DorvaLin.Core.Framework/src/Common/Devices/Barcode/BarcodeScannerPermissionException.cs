namespace DorvaLin.Core.Framework.Common.Devices.Barcode
{
    /// <summary>
    /// A barcode scan refused because the camera permission was not given.
    /// </summary>
    public class BarcodeScannerPermissionException : BarcodeScannerException
    {
        public BarcodeScannerPermissionException(string displayMessage)
            : base(displayMessage)
        {
        }
    }
}
