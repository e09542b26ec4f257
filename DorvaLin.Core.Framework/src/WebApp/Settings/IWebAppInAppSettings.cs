/*
 * Asynchronous key-value settings for one app, reachable through interop. Values can be read or
 * written one property at a time or all at once, and deleted by name. SetAllAsync takes an
 * optional mode string, which defaults to null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.WebApp.Interop;

namespace DorvaLin.Core.Framework.WebApp.Settings {
    public interface IWebAppInAppSettings : IWebAppAutoInteropObject {
        Task<object> GetAsync(string propertyName);
        Task<IDictionary<string, object>> GetAllAsync();
        Task SetAsync(string propertyName, object value);
        Task SetAllAsync(IDictionary<string, object> values, string mode = null);
        Task DeleteAsync(string propertyName);
    }
}
