/*
 * Outcomes of a fingerprint authentication attempt, ranging from success through cancellation and
 * failure to lockout states.
 */
namespace DorvaLin.Core.DSL.ViewModel.Service.Fingerprint
{
    public enum FingerprintAuthenticationResult
    {
        Succeeded,
        NotAvailable,
        Unknown,
        Cancelled,
        Failed,
        FallbackRequested,
        TooManyAttempts,
        UnknownError,
        /// <summary>
        /// Temporarily disabled.
        /// </summary>
        LockedOut,
    }
}
