/*
 * Exposes a single web app auto interop object through Object.
 */
namespace DorvaLin.Core.Framework.WebApp.Interop {
    public interface IWebAppAutoInteropObjectFromProperty {
        IWebAppAutoInteropObject Object { get; }
    }
}
