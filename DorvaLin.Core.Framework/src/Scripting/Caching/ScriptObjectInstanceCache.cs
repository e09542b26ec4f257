using System.Collections.Generic;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Caching
{
    /// <summary>
    /// An object instance cache for script objects
    /// </summary>
    /// <remarks />
    public class ScriptObjectInstanceCache : IScriptObjectInstanceCache
    {
        private readonly IDictionary<ScriptObjectBase, IScriptObjectInstance> _objectCache
            = new Dictionary<ScriptObjectBase, IScriptObjectInstance>();

        /// <summary>
        /// One set per nested session; only the innermost session records newly cached objects.
        /// </summary>
        private readonly Stack<HashSet<ScriptObjectBase>> _sessionObjects = new Stack<HashSet<ScriptObjectBase>>();
        private readonly HashSet<IScriptObjectInstance> _globalObjects = new HashSet<IScriptObjectInstance>();

        private bool HasActiveSession => _sessionObjects.Count > 0;

        /// <summary>
        /// Enters a new caching level.
        /// </summary>
        /// <remarks />
        public void EnterSession()
        {
            _sessionObjects.Push(new HashSet<ScriptObjectBase>());
        }

        /// <summary>
        /// Leaves the current caching level.
        /// </summary>
        /// <remarks />
        public void LeaveSession()
        {
            if (!HasActiveSession)
            {
                return;
            }

            // Only objects cached while this session was innermost are evicted; outer sessions
            // keep their entries.
            foreach (ScriptObjectBase scriptObject in _sessionObjects.Pop())
            {
                if (TryGetCachedObjectInstance(scriptObject, out IScriptObjectInstance instance))
                {
                    instance.ClearPropertyCache();
                    // An object cached again in an inner session belongs to that session too, so
                    // the inner session evicts it even if an outer one also recorded it.
                    _objectCache.Remove(scriptObject);
                }
            }

            // After the outermost session ends, global instances lose their property values but
            // stay registered, and instances cached while no session was open are evicted.
            if (!HasActiveSession)
            {
                foreach (IScriptObjectInstance instance in _objectCache.Values)
                {
                    instance.ClearPropertyCache();
                }
                _objectCache.Clear();

                // If no session is active, ensure all script objects are cleared of their properties,
                // including the global properties. Otherwise it's possible that some property values
                // are stale which could cause invalid behavior.
                foreach (IScriptObjectInstance globalInstance in _globalObjects)
                {
                    globalInstance.ClearPropertyCache();
                }
            }
        }

        /// <summary>
        /// Caches an object instance for a session.
        /// </summary>
        /// <param name="scriptObjectInstance">The object instance.</param>
        /// <remarks />
        public void CacheObjectInstance(IScriptObjectInstance scriptObjectInstance)
        {
            // Replaces any earlier instance for the same script object. Without an active session
            // the entry is evicted when the next outermost session is left, or by Dispose.
            _objectCache[scriptObjectInstance.ScriptObject] = scriptObjectInstance;
            if (HasActiveSession)
            {
                _sessionObjects.Peek().Add(scriptObjectInstance.ScriptObject);
            }
        }

        /// <summary>
        /// Caches an object instance globally.
        /// </summary>
        /// <remarks>
        /// Global objects are cleared from all their cached properties when there is no
        /// session active, instead of only after a session.
        /// </remarks>
        public void CacheGlobalObjectInstance(IScriptObjectInstance scriptObjectInstance)
        {
            // Not added to the object cache, so TryGetCachedObjectInstance does not find it unless
            // it is also cached per session.
            _globalObjects.Add(scriptObjectInstance);
        }

        /// <summary>
        /// Tries to get a cached object instance.
        /// </summary>
        /// <remarks />
        public bool TryGetCachedObjectInstance(ScriptObjectBase scriptObject,
            out IScriptObjectInstance scriptObjectInstance)
        {
            return _objectCache.TryGetValue(scriptObject, out scriptObjectInstance);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            _objectCache.Clear();
            _globalObjects.Clear();
            // Open sessions are discarded without clearing property caches.
            _sessionObjects.Clear();
        }
    }
}
