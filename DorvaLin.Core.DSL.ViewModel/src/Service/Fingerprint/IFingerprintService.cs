/*
 * Checks fingerprint availability, runs authentication with a message and optional blur, and
 * manages whether fingerprint login is enabled, in general or for a given user, tenant and host.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Service.Fingerprint
{
    public interface IFingerprintService
    {
        Task<FingerprintAvailabilityResult> GetAvailabilityAsync();
        Task<FingerprintAuthenticationData> AuthenticateAsync(
            string message, bool needBlur = false);

        Task OpenFingerprintDeviceSettings();
        bool FingerprintLoginEnabled { get; set; }
        bool FingerprintLoginEnabledForUser();
        bool FingerprintLoginEnabledForUser(
            string userName, string tenant, string host);

        bool IsLockedOutWithDelayNeeded();
        void UpdateFingerprintPassword();
        void CancelFingerprintAuthentication();
    }
}
