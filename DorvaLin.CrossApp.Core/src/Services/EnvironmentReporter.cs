/*
 * Writes device, network and app-version details to the "Environment" log on a background task.
 * Report returns at once without waiting for the logging to finish.
 */
using System.Threading.Tasks;

using VelreRa.Extensions;
using VelreRa.Logging;

using DorvaLin.Core.Base.Feature.DataProvider.Platforms;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;

namespace DorvaLin.CrossApp.Core.Services
{
    public class EnvironmentReporter : IEnvironmentReporter
    {
        private static readonly ILogger Logger = LogManager.Get("Environment");

        private readonly IAppInfoProvider _appInfoProvider;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IPlatformProvider _platformProvider;

        public EnvironmentReporter(IAppInfoProvider appInfoProvider, IDeviceInfoProvider deviceInfoProvider, IPlatformProvider platformProvider)
        {
            _appInfoProvider = appInfoProvider;
            _deviceInfoProvider = deviceInfoProvider;
            _platformProvider = platformProvider;
        }

        public void Report()
        {
            // Task.Run keeps the provider queries off the caller's thread, and the returned task
            // is not awaited.
            Task.Run(() =>
            {
                // Any device for which IsPhoneDevice is false is logged as "tablet".
                Logger.Info("Device: {0}, os={1}, class={2}, language={3}",
                    _deviceInfoProvider.DeviceModel,
                    _platformProvider.Platform,
                    _deviceInfoProvider.IsPhoneDevice ? "phone" : "tablet",
                    _deviceInfoProvider.DeviceLanguage);
                Logger.Info("Network: connected={0}, type={1}",
                    _deviceInfoProvider.NetworkConnectionAvailable,
                    _deviceInfoProvider.NetworkConnectionType);
                // Uses string concatenation, unlike the formatted calls above, so the version text
                // is logged as given.
                Logger.Info("App Version: " + _appInfoProvider.Version);
            }).Forget();
        }
    }
}
