/*
 * Looks up web content by in-app id, for the app itself or for one named widget.
 */
namespace DorvaLin.Core.Framework.WebApp.Content {
    public interface IWebAppContentRepository {
        IWebAppContent GetInAppContent(string inAppId);

        IWebAppContent GetWidgetContent(string inAppId, string widgetId);
    }
}
