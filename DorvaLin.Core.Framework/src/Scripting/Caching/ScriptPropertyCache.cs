using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Scripting.Caching
{
    /// <summary>
    /// A script property instance cache
    /// </summary>
    /// <remarks />
    public class ScriptPropertyCache<TScriptValueType>
    {
        /// <summary>
        /// Names opted in to caching; opting in does not store a value.
        /// </summary>
        private readonly HashSet<string> _cachedPropertyNames = new HashSet<string>();
        private readonly IDictionary<string, TScriptValueType> _propertyCache
            = new Dictionary<string, TScriptValueType>();

        /// <summary>
        /// Enables caching for a property.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <remarks />
        public void EnableCachingForProperty(string propertyName)
        {
            _cachedPropertyNames.Add(propertyName);
        }

        /// <summary>
        /// Checks whether a property should be cached.
        /// </summary>
        /// <remarks />
        public bool ShouldCacheProperty(string propertyName)
        {
            return _cachedPropertyNames.Contains(propertyName);
        }

        /// <summary>
        /// Tries to get a cached property value.
        /// </summary>
        /// <remarks />
        public bool TryGetCachedPropertyValue(string propertyName, out TScriptValueType value)
        {
            return _propertyCache.TryGetValue(propertyName, out value);
        }

        /// <summary>
        /// Caches a property value.
        /// </summary>
        /// <remarks />
        public void CachePropertyValue(string propertyName, TScriptValueType value)
        {
            // Stores regardless of ShouldCacheProperty; callers are expected to check it first.
            _propertyCache[propertyName] = value;
        }

        /// <summary>
        /// Clears the property cache of all cached property values.
        /// </summary>
        /// <remarks />
        public void Clear()
        {
            // Removes values only; the opted-in names stay, so caching resumes on the next read.
            _propertyCache.Clear();
        }
    }
}
