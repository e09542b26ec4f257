/*
 * Tells whether input devices are supported, and fetches one asynchronously by its type string.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.WebApp.InputDevices {
    public interface IWebAppInputDevices {
        bool DevicesSupported { get; }

        Task<IWebAppInputDevice> GetDeviceAsync(string type);
    }
}
