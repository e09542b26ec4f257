using System;
using LorleRix.Backend.Http;

namespace LorleRix.Backend.Rest.Attributes
{
    /// <summary>
    /// Repeatable, and not a StringPairAttribute, so GetStringAttributes cannot read it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class QueryParameterAttribute : Attribute
    {
        public QueryParameter QueryParameter { get; private set; }

        /// <summary>
        /// Adds a parameter to an HTTP call without a value. Key -> Field
        /// </summary>
        /// <param name="key">The key</param>
        public QueryParameterAttribute(string key)
        {
            // Key only: empty value and flag true.
            QueryParameter = new QueryParameter(key, "", true);
        }

        /// <summary>
        /// Adds a parameter to an HTTP call with a keypair. Key -> Value
        /// </summary>
        /// <param name="key">The key</param>
        /// <param name="value">The value</param>
        /// <example><code>
        /// [QueryParameter("Language", "en-GB")]
        /// public class MyTypedCall : RestCall { … }
        /// </code></example>
        public QueryParameterAttribute(string key, string value)
        {
            // Value may hold "{Property}" placeholders, as GetCraftyIconRestCall uses.
            QueryParameter = new QueryParameter(key, value, false);
        }
    }
}
