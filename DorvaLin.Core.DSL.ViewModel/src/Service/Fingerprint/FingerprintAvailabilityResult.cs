namespace DorvaLin.Core.DSL.ViewModel.Service.Fingerprint
{
    public enum FingerprintAvailabilityResult
    {
        Available,
        /// <summary>
        /// We are running on an Android version which has no fingerprint API
        /// </summary>
        NoApi,
        /// <summary>
        /// There are no fingerprints saved on device
        /// </summary>
        NoFingerprint,
        /// <summary>
        /// Fingerprint service is not available
        /// </summary>
        NoImplementation,
        /// <summary>
        /// The app does not have the permission to use the fingerprint service
        /// </summary>
        NoPermission,
        /// <summary>
        /// Device has no fingerprint sensor
        /// </summary>
        NoSensor,
        /// <summary>
        /// Returned when the platform reason cannot be mapped to another value.
        /// </summary>
        Unknown,
        /// <summary>
        /// Temporarily disabled, can still authenticate with password
        /// (see LockedOutWithDelayNeeded)
        /// </summary>
        LockedOut,
        /// <summary>
        /// Temporarily disabled (Android only). Cannot use password intil
        /// FingerprintManager.exitingLockoutTimedMillis.
        /// (see LockedOut)
        /// </summary>
        LockedOutWithDelayNeeded,
    }
}
