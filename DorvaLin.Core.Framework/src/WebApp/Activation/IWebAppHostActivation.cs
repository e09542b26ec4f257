/*
 * Callback signature reporting a web app host and whether it is now active.
 */
namespace DorvaLin.Core.Framework.WebApp.Activation {
    public delegate void WebAppHostActivationChangedEventHandler(IWebAppHost webAppHost, bool isActive);
}
