/*
 * Resolves a web app's request for settings into one of the settings objects. GetAppSettings first
 * picks an app id, falling back to the source app, and asks the repository for that app's
 * settings. It then maps the scope text to an effective, user-scoped or global-scoped wrapper.
 * Anything it cannot resolve gets the throwing invalid object rather than null.
 */
using System;
using DorvaLin.Core.Framework.InApp.Settings;
using DorvaLin.Core.Framework.WebApp.Interop;

namespace DorvaLin.Core.Framework.WebApp.Settings
{
    internal class WebAppSettings : IWebAppSettings
    {
        private const string SCOPE_EFFECTIVE = "EFFECTIVE";
        private const string SCOPE_USER = "USER";
        private const string SCOPE_GLOBAL = "GLOBAL";

        private readonly IInAppSettingsRepository _inAppSettingsRepository;
        /// <summary>
        /// Default app id, used when the caller passes no appId.
        /// </summary>
        private readonly string _sourceInAppId;

        [WebAppInteropObjectProperty("appSettingsSupported")]
        public bool AppSettingsSupported => true;

        public WebAppSettings(IInAppSettingsRepository inAppSettingsRepository, string sourceInAppId)
        {
            _inAppSettingsRepository = inAppSettingsRepository;
            _sourceInAppId = sourceInAppId;
        }

        [WebAppInteropObjectMethod("getAppSettings")]
        public IWebAppInAppSettings GetAppSettings(string scope = null, string appId = null)
        {
            // For example, GetAppSettings("user") with no appId reads the source app's settings in
            // user scope.
            var settingAppId = string.IsNullOrEmpty(appId) ? _sourceInAppId : appId;
            if (string.IsNullOrEmpty(settingAppId) || !_inAppSettingsRepository.TryGetSettings(settingAppId, out var appSettings))
            {
                return new WebAppInvalidInAppSettings();
            }

            if (string.IsNullOrEmpty(scope) || string.Equals(scope, SCOPE_EFFECTIVE, StringComparison.OrdinalIgnoreCase))
            {
                return new WebAppEffectiveInAppSettings(appSettings);
            }

            if (string.Equals(scope, SCOPE_USER, StringComparison.OrdinalIgnoreCase))
            {
                return new WebAppScopedInAppSettings(appSettings, InAppSettingScope.User);
            }

            if (string.Equals(scope, SCOPE_GLOBAL, StringComparison.OrdinalIgnoreCase))
            {
                return new WebAppScopedInAppSettings(appSettings, InAppSettingScope.Global);
            }

            // An unknown scope such as "team" also yields the invalid object, so the error shows
            // on the first settings call rather than here.
            return new WebAppInvalidInAppSettings();
        }
    }
}
