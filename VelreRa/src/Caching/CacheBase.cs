namespace VelreRa.Caching
{
    /// <summary>
    /// Base of the caches that own their storage: registers with the manager on construction, so
    /// a manager-wide Clear empties the derived cache too.
    /// </summary>
    public abstract class CacheBase : ICache
    {
        protected CacheBase(ICacheManager cacheManager)
        {
            cacheManager.Register(this);
        }

        public abstract void Clear();
    }
}
