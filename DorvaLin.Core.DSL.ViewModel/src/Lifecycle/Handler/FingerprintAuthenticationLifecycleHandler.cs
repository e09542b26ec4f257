/*
 * Asks for fingerprint authentication when the app returns to the foreground after at least five
 * minutes in the background, and runs the internal logout command when that authentication does
 * not succeed. Going into the background stores the current time in ticks in the application
 * states. The private field remembers the last background timestamp that was already checked. A
 * foreground event therefore triggers a check only for a new background timestamp, and only when
 * the feature and fingerprint login are both enabled.
 */
namespace DorvaLin.Core.DSL.ViewModel.Lifecycle.Handler
{
    using System;
    using System.Threading.Tasks;

    using Base.Feature;
    using Base.Resource.Strings;
    using Base.Setting;

    using Command;
    using Command.ExecutionContext;
    using Command.Util;

    using VelreRa.Extensions;
    using VelreRa.Util;

    using Framework.Command;

    using Service.Fingerprint;

    public class FingerprintAuthenticationLifecycleHandler : LifecycleHandlerBase
    {
        public const int TimerIntervalInMinutes = 5;
        /// <summary>
        /// 5 minutes × 60 × 1000 gives 300000 ms.
        /// </summary>
        private const int TIMER_INTERVAL_IN_MILLISECONDS = TimerIntervalInMinutes * 1000 * 60;

        private readonly IFingerprintService _fingerprintService;
        private readonly IApplicationStates _applicationStates;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly IFeatureSet _featureSet;

        /// <summary>
        /// The last background timestamp already used by IntervalPassed. If the stored value still
        /// equals it, the app has not gone to the background since the last check.
        /// </summary>
        private long _previousGoingIntoBackgroundTimestamp;

        public FingerprintAuthenticationLifecycleHandler(IFingerprintService fingerprintService,
                                               IApplicationStates applicationStates,
                                               IDateTimeInfoProvider dateTimeInfoProvider,
                                               ICommandHandlerFactory commandHandlerFactory,
                                               IFeatureSet featureSet)
        {
            _fingerprintService = fingerprintService;
            _applicationStates = applicationStates;
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _commandHandlerFactory = commandHandlerFactory;
            _featureSet = featureSet;

            // Starting from the currently stored value means a timestamp left from before this
            // handler was created does not count as a new background event.
            _previousGoingIntoBackgroundTimestamp = _applicationStates.FingerprintGoingIntoBackgroundTimestamp.Value;
        }

        public override void OnAppMainGetIntoBackground()
        {
            _applicationStates.FingerprintGoingIntoBackgroundTimestamp.Value = _dateTimeInfoProvider.Now.Ticks;
        }

        public override async Task OnAppMainGetIntoForegroundAsync()
        {
            if (!_featureSet.FingerprintWhenAppComesToForeground.IsAvailable)
            {
                return;
            }

            if (!_fingerprintService.FingerprintLoginEnabled)
            {
                return;
            }

            if (!IntervalPassed())
            {
                return;
            }

            var result = await _fingerprintService.AuthenticateAsync(Strings.LoginFingerprintDialog, true);
            if (result.FingerprintAuthenticationResult == FingerprintAuthenticationResult.Succeeded)
            {
                return;
            }

            // Any result other than Succeeded, including cancellation, starts the logout command.
            // It is started without being awaited.
            _commandHandlerFactory.ExecuteOnceAsync("dorvalin.internal.Logout", EmptyCommandExecutionContext.Default).Forget();
        }

        /// <summary>
        /// Returns false when there is no new background timestamp. Otherwise it records that
        /// timestamp as handled and compares the elapsed time. For example, a background entry at
        /// 10:00 and a foreground return at 10:04 gives 240000 ms, which is below 300000, so false.
        /// </summary>
        private bool IntervalPassed()
        {
            if (!AppWasInBackgroundBefore())
            {
                return false;
            }

            // The stored value is a tick count, and it is turned back into a DateTime to subtract
            // it from Now.
            var dateTime = new DateTime(_applicationStates.FingerprintGoingIntoBackgroundTimestamp.Value);
            _previousGoingIntoBackgroundTimestamp = _applicationStates.FingerprintGoingIntoBackgroundTimestamp.Value;
            return (_dateTimeInfoProvider.Now - dateTime).TotalMilliseconds >= TIMER_INTERVAL_IN_MILLISECONDS;
        }

        private bool AppWasInBackgroundBefore()
        {
            return !(_applicationStates.FingerprintGoingIntoBackgroundTimestamp.Value == _previousGoingIntoBackgroundTimestamp);
        }
    }
}
