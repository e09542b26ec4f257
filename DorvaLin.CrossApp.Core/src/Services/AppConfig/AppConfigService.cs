/*
 * Builds a login preset from managed app configuration values and registers it with the login
 * preset service under the app config source. Each value is read by key and turned into an
 * invariant-culture string. The server address is assembled from host, SSL flag and port, and
 * tenant and username are added when present. The preset is flagged as changed when no app config
 * preset existed or when its address, tenant or username differ from the new ones.
 */
using System;
using System.Globalization;
using DorvaLin.CrossApp.Core.Login;
using DorvaLin.CrossApp.Core.Login.Presets;

namespace DorvaLin.CrossApp.Core.Services.AppConfig
{
    /// <summary>
    /// Turns managed app configuration into the app config login preset: server host with SSL and
    /// port, tenant and username. Without a server host the preset is withdrawn.
    /// </summary>
    internal class AppConfigService : IAppConfigService
    {
        private readonly ILoginPresetService _loginPresetService;

        public AppConfigService(ILoginPresetService loginPresetService)
        {
            _loginPresetService = loginPresetService;
        }

        public void HandleData(AppConfigData appConfigData)
        {
            var serverHost = GetString(appConfigData, AppConfigKeys.ServerHost);
            if (string.IsNullOrEmpty(serverHost))
            {
                _loginPresetService.UnregisterPreset(LoginPresetSource.AppConfig);
                return;
            }

            var ssl = GetString(appConfigData, AppConfigKeys.Ssl);
            var port = GetString(appConfigData, AppConfigKeys.Port);

            var serverAddress = serverHost;
            if (!string.IsNullOrEmpty(ssl))
            {
                serverAddress = (bool.Parse(ssl) ? "https://" : "http://") + serverAddress;
            }
            if (!string.IsNullOrEmpty(port))
            {
                serverAddress += ":" + port;
            }

            var builder = new LoginData.Builder(serverAddress);
            var tenant = GetString(appConfigData, AppConfigKeys.Tenant);
            // An empty tenant is still passed on, because only a missing or null value is skipped,
            // unlike the empty checks on SSL and port above.
            if (tenant != null)
            {
                builder.WithTenant(tenant);
            }
            var username = GetString(appConfigData, AppConfigKeys.Username);
            if (username != null)
            {
                builder.WithUsername(username);
            }
            var loginData = builder.Build();

            var loginDataChanged = !_loginPresetService.Presets.TryGetValue(LoginPresetSource.AppConfig, out var currentPreset)
                                   || currentPreset.LoginData.ServerAddress != loginData.ServerAddress
                                   || currentPreset.LoginData.Tenant != loginData.Tenant
                                   || currentPreset.LoginData.Username != loginData.Username;

            _loginPresetService.RegisterPreset(LoginPresetSource.AppConfig, loginData, loginDataChanged);
        }

        private static string GetString(AppConfigData appConfigData, string key)
        {
            // A missing key and a stored null both give null. Other values are converted without
            // culture formatting, so an integer port 8443 becomes "8443".
            if (!appConfigData.TryGetObject(key, out var value) || value == null)
            {
                return null;
            }

            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
