/*
 * Implements fingerprint login on Android on top of the cross-platform fingerprint plugin, mapping
 * the plugin's availability and authentication statuses onto the app's own result enums. A
 * TooManyAttempts result stores the current time in a persisted setting. Until 30 seconds have
 * passed since then, availability checks report LockedOut without querying the plugin. The
 * constructor registers the current-activity resolver and a custom dialog fragment with the plugin
 * before any prompt is shown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using VelreRa.Http;
using Plugin.CurrentActivity;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using DorvaLin.Android.Core.Fragments;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Login;
using DorvaLin.Core.DSL.ViewModel.Service.Fingerprint;
using DorvaLin.Core.Storage.SettingStorage;
using LorleRix.Backend.Interface;
using FingerprintAuthenticationResult = DorvaLin.Core.DSL.ViewModel.Service.Fingerprint.FingerprintAuthenticationResult;

namespace DorvaLin.Android.Core.Platform
{
    public class Fingerprintservice : FingerprintServiceBase
    {
        /// <summary>
        /// 30000 ms is 30 seconds.
        /// </summary>
        private const long TIME_TO_WAIT_AFTER_LOCKOUT_IN_MILLISECONDS = 30000;

        /// <summary>
        /// Persisted under the key FingerprintLockedOut_Timestamp; the default 0 means no lockout,
        /// because the current time is far larger than 30000.
        /// </summary>
        private Setting<long> _lockedOutTimeInMilliSeconds => SettingConstructor.ASetting<long>("FingerprintLockedOut_Timestamp").WithDefault(0);

        /// <summary>
        /// Milliseconds since DateTime's zero point on the local clock; it is stored at lockout and
        /// later subtracted from itself.
        /// </summary>
        private long CurrentTimeInMilliSeconds => DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

        public Fingerprintservice(IWebServiceProvider webServiceProvider, ISettings settings, ISession session, IFingerprintLoginInformation fingerprintLoginInformation) : base(webServiceProvider, settings, session, fingerprintLoginInformation)
        {
            // The plugin needs an activity to show its prompt; the resolver returns whichever
            // activity is current at call time.
            CrossFingerprint.SetCurrentActivityResolver(() => CrossCurrentActivity.Current.Activity);
            // Prompts use NoFallbackFingerprintDialogFragment instead of the plugin's default
            // dialog.
            CrossFingerprint.SetDialogFragmentType<NoFallbackFingerprintDialogFragment>();
        }

        public override Task OpenFingerprintDeviceSettings()
        {
            var intent = new Intent("android.settings.SECURITY_SETTINGS");
            intent.AddFlags(ActivityFlags.NewTask);
            CrossCurrentActivity.Current.Activity.StartActivity(intent);

            // Nothing is awaited, so an already completed task is returned.
            return Task.FromResult(0);
        }

        public override async Task<FingerprintAvailabilityResult> GetAvailabilityAsync()
        {
            // A recent lockout short-circuits before the plugin is queried.
            if (IsLockedOutWithDelayNeeded())
            {
                return FingerprintAvailabilityResult.LockedOut;
            }

            var available = await CrossFingerprint.Current.GetAvailabilityAsync(false);
            switch (available)
            {
                case FingerprintAvailability.Available:
                    return FingerprintAvailabilityResult.Available;
                case FingerprintAvailability.NoImplementation:
                    return FingerprintAvailabilityResult.NoImplementation;
                case FingerprintAvailability.NoApi:
                    return FingerprintAvailabilityResult.NoApi;
                // NoPermission maps to Denied and NoSensor to NotPresent; values not listed fall
                // back to Unknown.
                case FingerprintAvailability.NoPermission:
                    return FingerprintAvailabilityResult.Denied;
                case FingerprintAvailability.NoSensor:
                    return FingerprintAvailabilityResult.NotPresent;
                case FingerprintAvailability.NoFingerprint:
                    return FingerprintAvailabilityResult.NoFingerprint;
                case FingerprintAvailability.Unknown:
                    return FingerprintAvailabilityResult.Unknown;
                default:
                    return FingerprintAvailabilityResult.Unknown;
            }
        }

        public override bool IsLockedOutWithDelayNeeded()
        {
            // Example: a lockout stored at 1,000,000 ms and checked at 1,012,000 ms gives 12,000 <
            // 30,000, so it is still locked out; at 1,031,000 ms the difference is 31,000 and the
            // lockout has ended. A clock set backwards gives a negative difference and keeps the
            // lockout.
            return CurrentTimeInMilliSeconds - _lockedOutTimeInMilliSeconds.Value < TIME_TO_WAIT_AFTER_LOCKOUT_IN_MILLISECONDS;
        }

        protected override async Task<FingerprintAuthenticationResult> GetAuthentificationResult(string message, CancellationToken cancellationToken = default(CancellationToken), bool needBlur = false)
        {
            // With needBlur the activity's background is blurred while the prompt is shown and
            // unblurred after the plugin returns.
            if (needBlur)
            {
                CrossCurrentActivity.Current.Activity.BlurBackground();
            }
            var result = await CrossFingerprint.Current.AuthenticateAsync(message, cancellationToken);

            if (needBlur)
            {
                CrossCurrentActivity.Current.Activity.DeblurBackground();
            }

            switch (result.Status)
            {
                case FingerprintAuthenticationResultStatus.Succeeded:
                    return FingerprintAuthenticationResult.Authenticated;
                case FingerprintAuthenticationResultStatus.Unknown:
                    return FingerprintAuthenticationResult.Unknown;
                case FingerprintAuthenticationResultStatus.Canceled:
                    return FingerprintAuthenticationResult.Canceled;
                case FingerprintAuthenticationResultStatus.FallbackRequested:
                    return FingerprintAuthenticationResult.FallbackRequested;
                case FingerprintAuthenticationResultStatus.TooManyAttempts:
                    // Records the lockout start, so IsLockedOutWithDelayNeeded reports true for
                    // the next 30 seconds.
                    _lockedOutTimeInMilliSeconds.Value = CurrentTimeInMilliSeconds;
                    return FingerprintAuthenticationResult.TooManyAttempts;
                case FingerprintAuthenticationResultStatus.UnknownError:
                    return FingerprintAuthenticationResult.UnknownError;
                case FingerprintAuthenticationResultStatus.Failed:
                    return FingerprintAuthenticationResult.Failed;
                case FingerprintAuthenticationResultStatus.Denied:
                    return FingerprintAuthenticationResult.Denied;
                default:
                    // Statuses not listed map to UnknownError, whereas availability falls back to
                    // Unknown.
                    return FingerprintAuthenticationResult.UnknownError;
            }
        }
    }
}
