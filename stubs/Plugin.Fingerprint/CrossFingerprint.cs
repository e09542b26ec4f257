// Stand-in for Plugin.Fingerprint: this host has no fingerprint sensor; availability is NoSensor and authentication fails with UnknownError.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public enum FingerprintAvailability
    {
        Available,
        NoImplementation,
        NoApi,
        NoPermission,
        NoSensor,
        NoFingerprint,
        Unknown
    }

    public enum FingerprintAuthenticationResultStatus
    {
        Unknown,
        Succeeded,
        FallbackRequested,
        Failed,
        Canceled,
        TooManyAttempts,
        UnknownError,
        Denied
    }

    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResultStatus Status { get; set; }
    }

    public interface IFingerprint
    {
        Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false);

        Task<FingerprintAuthenticationResult> AuthenticateAsync(string reason, CancellationToken cancellationToken = default(CancellationToken));
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        private static Func<Activity> _currentActivityResolver;
        private static Type _dialogFragmentType;

        public static IFingerprint Current { get; } = new FingerprintImplementation();

        public static void SetCurrentActivityResolver(Func<Activity> resolver)
        {
            _currentActivityResolver = resolver;
        }

        public static void SetDialogFragmentType<TFragment>()
        {
            _dialogFragmentType = typeof(TFragment);
        }

        private sealed class FingerprintImplementation : IFingerprint
        {
            public Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false)
            {
                // Availability is NoSensor whatever the argument, whereas the plugin asks the
                // device.
                return Task.FromResult(FingerprintAvailability.NoSensor);
            }

            public Task<FingerprintAuthenticationResult> AuthenticateAsync(string reason, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The reason is ignored and no dialog appears: the result is UnknownError, or a
                // throw if already cancelled, where the plugin prompts the user.
                cancellationToken.ThrowIfCancellationRequested();
                return Task.FromResult(new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.UnknownError });
            }
        }
    }
}
