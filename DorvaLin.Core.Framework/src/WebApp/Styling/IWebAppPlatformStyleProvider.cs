/*
 * Platform font values for web apps: the font family, the web font stylesheet URL and the large
 * font size.
 */
namespace DorvaLin.Core.Framework.WebApp.Styling {
    public interface IWebAppPlatformStyleProvider {
        string FontFamily { get; }

        string WebFontStylesheetUrl { get; }

        string FontSizeLarge { get; }
    }
}
