/*
 * Creates the input device access object given to web apps.
 */
namespace DorvaLin.Core.Framework.WebApp.InputDevices {
    public interface IWebAppInputDevicesFactory {
        IWebAppInputDevices Create();
    }
}
