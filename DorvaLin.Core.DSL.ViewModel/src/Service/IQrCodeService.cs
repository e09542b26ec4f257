/*
 * Scans a QR code for login information, hands it to a follow-up action, and can cancel scanning
 * with an optional reason.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Login;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public interface IQrCodeService
    {
        Task ReadLoginInformationFromQrCode(Action<ILoginInformation> followUpAction);

        void CancelScanning(string cancellationReasonDescription = null);
    }
}
