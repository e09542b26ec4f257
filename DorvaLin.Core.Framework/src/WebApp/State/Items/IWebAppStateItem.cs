/*
 * Base interface of web app state items, each of which can be unloaded.
 */
namespace DorvaLin.Core.Framework.WebApp.State.Items {
    public interface IWebAppStateItem
    {
        void Unload();
    }
}
