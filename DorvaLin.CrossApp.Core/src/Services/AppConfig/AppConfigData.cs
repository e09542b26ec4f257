using System.Collections.Generic;

namespace DorvaLin.CrossApp.Core.Services.AppConfig
{
    /// <summary>
    /// Managed app configuration values as the platform received them, by key (see AppConfigKeys).
    /// </summary>
    public class AppConfigData
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void SetObject(string key, object value)
        {
            _values[key] = value;
        }

        public bool TryGetObject(string key, out object value)
        {
            return _values.TryGetValue(key, out value);
        }
    }
}
