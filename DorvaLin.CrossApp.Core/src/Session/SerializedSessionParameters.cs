using System.Collections.Generic;
using Newtonsoft.Json;

namespace DorvaLin.CrossApp.Core.Session
{
    /// <summary>
    /// Named string values of a session part (endpoint, authentication, security, owner), assembled
    /// into one string for the value or secure storage and read back from it. A value may be null.
    /// </summary>
    public sealed class SerializedSessionParameters
    {
        public static readonly SerializedSessionParameters Empty = new Builder().Build();

        private readonly IReadOnlyDictionary<string, string> _values;

        private SerializedSessionParameters(IReadOnlyDictionary<string, string> values)
        {
            _values = values;
        }

        public bool TryGetValue(string key, out string value)
        {
            return _values.TryGetValue(key, out value);
        }

        public string Assemble()
        {
            return JsonConvert.SerializeObject(_values);
        }

        public class Builder
        {
            private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

            public Builder Set(string key, string value)
            {
                _values[key] = value;
                return this;
            }

            public Builder ImportAssembledString(string assembledString)
            {
                var values = JsonConvert.DeserializeObject<Dictionary<string, string>>(assembledString);
                foreach (var pair in values)
                {
                    _values[pair.Key] = pair.Value;
                }
                return this;
            }

            public SerializedSessionParameters Build()
            {
                return new SerializedSessionParameters(new Dictionary<string, string>(_values));
            }
        }
    }
}
