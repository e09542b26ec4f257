/*
 * A web app host that also exposes its IWebAppState.
 */
namespace DorvaLin.Core.Framework.WebApp.State {
    public interface IWebAppHostWithState : IWebAppHost {
        IWebAppState State { get; }
    }
}
