/*
 * Supplies an interop object through a property typed as plain object.
 */
namespace DorvaLin.Core.Framework.WebApp.Interop {
    public interface IWebAppInteropObjectFromProperty {
        object InteropObject { get; }
    }
}
