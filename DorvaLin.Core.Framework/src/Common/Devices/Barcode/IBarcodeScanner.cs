/*
 * Scanner with an async availability check and a scan that defaults to all formats and no
 * cancellation, returning a string.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Devices.Barcode
{
    public interface IBarcodeScanner
    {
        Task<bool> IsAvailableAsync();

        Task<string> ScanAsync(BarcodeFormat allowedFormats = BarcodeFormat.All, CancellationToken cancellationToken = default);
    }
}
