/*
 * Checks QR login availability asynchronously and scans to produce LoginData, with optional
 * cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.CrossApp.Core.Login.QrCode
{
    public interface ILoginQrCodeService
    {
        Task<bool> IsAvailableAsync();

        Task<LoginData> ScanAsync(CancellationToken cancellationToken = default);
    }
}
