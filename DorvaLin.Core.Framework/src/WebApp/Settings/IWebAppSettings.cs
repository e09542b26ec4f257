/*
 * Tells whether app settings are supported, and opens them for an optional scope and app id.
 */
namespace DorvaLin.Core.Framework.WebApp.Settings {
    public interface IWebAppSettings {
        bool AppSettingsSupported { get; }

        IWebAppInAppSettings GetAppSettings(string scope = null, string appId = null);
    }
}
