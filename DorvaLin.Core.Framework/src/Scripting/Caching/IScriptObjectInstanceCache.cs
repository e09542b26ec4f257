using System;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Caching
{
    /*
       Unmanaged script resources (script objects, script functions, etc.) must be disposed manually in scripting-core.
       Caching this resources with weak references will cause a memory leak in scripting-core, because the weak references will be collected, when there are no strong references
       to the script wrapper object (types, which inherit from WrappedObject).
       This problem affects functions and other object instances.
     
       That's why is is necessary to cache object instances and to dispose them manually.
    */
    public interface IScriptObjectInstanceCache : IDisposable
    {

        /// <summary>
        /// Caches objects, which are are behind script objects.
        /// This method only caches the given object instance, if there isn't a session opened.
        /// (see <see cref="EnterSession"/>, <see cref="LeaveSession"/> for more information).
        /// </summary>
        void CacheObjectInstance(IScriptObjectInstance scriptObjectInstance);


        /// <summary>
        /// Caches objects, which are are behind script objects.
        /// </summary>
        void CacheGlobalObjectInstance(IScriptObjectInstance scriptObjectInstance);


        /// <summary>
        /// Returns the cached object instance (see <see cref="CacheObjectInstance"/>).
        /// </summary>
        bool TryGetCachedObjectInstance(ScriptObjectBase scriptObject, out IScriptObjectInstance scriptObjectInstance);


        /// <summary>
        /// For performance reasons, cache instances are usually not cached. Session must be entered when cache will be used more often.
        /// A session will be opened (if not done already) and the session counter will be increased.
        /// If the session counter was decreased to zero, all cached objects will be deallacted (see <see cref="LeaveSession"/>).
        ///
        /// </summary>
        void EnterSession();


        /// <summary>
        /// Decrease the session counter and purge the cache, if the session counter is zero.
        /// </summary>
        void LeaveSession();

    }
}
