/*
 * Refreshes caller identification data when the user logs in or the main app comes to the
 * foreground, and resets the service on logout. Both triggers share one gate: the feature must be
 * available, the service enabled, at least 45 minutes passed since the last update (or no update
 * recorded), and a server connection present. Exceptions from the update itself are logged and
 * swallowed, so a failed refresh does not propagate out of the lifecycle callbacks.
 */
#region

using System;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Util;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.ViewModel.Service.CallerIdentification;

#endregion

namespace DorvaLin.CrossApp.Core.Lifecycle.Handler
{
    internal class CallerIdentificationLifecycleHandler : LifecycleHandlerBase
    {
        /// <summary>
        /// Milliseconds, compared against TotalMilliseconds below: 2,700,000 ms = 2,700 s = 45
        /// minutes.
        /// </summary>
        private const int TIMER_INTERVAL = 2700000; //45 Minuten

        public CallerIdentificationLifecycleHandler(ICallerIdentificationService callerIdentificationService, IDeviceInfoProvider deviceInfoProvider, IDateTimeInfoProvider dateTimeInfoProvider, IFeatureSet featureSet)
        {
            _callerIdentificationService = callerIdentificationService;
            _featureSet = featureSet;
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _deviceInfoProvider = deviceInfoProvider;
        }

        public override async Task OnLoginAsync()
        {
            await SynchronizeIfRequiredAsync();
        }

        public override async Task OnLogoutAsync()
        {
            //Reset for next Login
            await _callerIdentificationService.ResetAsync();
        }

        public override async Task OnAppMainGetIntoForegroundAsync()
        {
            await SynchronizeIfRequiredAsync();
        }

        private async Task SynchronizeIfRequiredAsync()
        {
            // The && chain short-circuits left to right, so IsEnabledAsync is awaited only when
            // the feature is available, and the timestamp and connection are read only after that.
            if (_featureSet.CallerIdentification.IsAvailable && await _callerIdentificationService.IsEnabledAsync() && TimerIntervalHasPassed() && _deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                await SynchronizeAsync();
            }
        }

        private async Task SynchronizeAsync()
        {
            try
            {
                await _callerIdentificationService.UpdateCallerInformationAsync();
            }

            // ReSharper disable once CatchAllClause
            catch (Exception ex)
            {
                Logger.Error("Failed to update caller identification information", ex);
            }
        }

        private bool TimerIntervalHasPassed()
        {
            var lastSync = _callerIdentificationService.LastUpdateTime;

            // A missing timestamp counts as due, so a sync runs whenever no previous update is
            // recorded.
            if (!lastSync.HasValue) return true;

            // Subtracting a nullable DateTime yields a nullable TimeSpan; its Value cannot be null
            // here because lastSync was checked above.
            var timeToLastCallerInfoUpdate = _dateTimeInfoProvider.Now - lastSync;

            // Example: an update 44 minutes ago gives 2,640,000 ms, which is below 2,700,000, so
            // no sync. Exactly 45 minutes qualifies because of >=. A timestamp later than Now
            // gives a negative span and no sync.
            return timeToLastCallerInfoUpdate.Value.TotalMilliseconds >= TIMER_INTERVAL;
        }

        private static readonly ILogger Logger = LogManager.Get<CallerIdentificationLifecycleHandler>();
        private readonly ICallerIdentificationService _callerIdentificationService;
        private readonly IFeatureSet _featureSet;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
    }
}
