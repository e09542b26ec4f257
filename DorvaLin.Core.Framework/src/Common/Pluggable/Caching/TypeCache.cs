/*
 * Scans an assembly's classes for attributes of one kind, optionally filtered by a predicate, and
 * indexes each class by its attribute's Key. TypeCacheBase.ReadTypes drives the scan: it calls the
 * subclass's CreateCache first, then AddCacheEntry for each non-null attribute that passes
 * Condition. TypeCache keeps one entry per key, while MultipleTypeCache keeps a list per key and
 * picks among it with a predicate given at lookup time. Both start the scan lazily on the first
 * lookup, checking Cache for null under a per-instance lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DorvaLin.Core.DSL.Model;

namespace DorvaLin.Core.Framework.Common.Pluggable.Caching
{
    public class TypeCacheEntry<TAttributeType>
    {
        public TAttributeType Attribute { get; }
        public Type Type { get; }

        public TypeCacheEntry(TAttributeType attribute, Type type)
        {
            Attribute = attribute;
            Type = type;
        }
    }

    public abstract class TypeCacheBase<TAttributeType>
        where TAttributeType : TypeCacheAttribute
    {
        protected Assembly Assembly { get; }
        /// <summary>
        /// Optional filter on attributes; when null, every attribute found is cached.
        /// </summary>
        protected Predicate<TAttributeType> Condition { get; }

        protected TypeCacheBase(Assembly assembly)
        {
            Assembly = assembly;
        }

        protected TypeCacheBase(Assembly assembly, Predicate<TAttributeType> condition) : this(assembly)
        {
            Condition = condition;
        }

        protected abstract void CreateCache();

        protected abstract void AddCacheEntry(TAttributeType attribute, Type type);

        internal void ReadTypes()
        {
            // Runs before the scan so AddCacheEntry has a fresh, empty store to write into.
            CreateCache();

            var types = Assembly.DefinedTypes;
            // Only classes are scanned, abstract ones included; structs, interfaces and enums are
            // skipped.
            var classTypes = types.Where(type => type.IsClass);
            
            foreach (var classType in classTypes)
            {
                // With inherit set to false, only attributes declared directly on the class count,
                // not those on its base classes. Subclasses of TAttributeType match too, and a
                // class carrying several matching attributes yields one entry per attribute.
                var attributes = classType.GetCustomAttributes<TAttributeType>(false);
                foreach (var attribute in attributes)
                {
                    if (attribute == null)
                    {
                        // Should not be null but we allow null-elements in any case (fail-safety)
                        continue;
                    }

                    if (Condition != null && !Condition(attribute))
                    {
                        // We have condition for this type, if it does not apply, then we skip this
                        continue;
                    }

                    // AsType turns the reflected TypeInfo back into the Type stored in the entry.
                    AddCacheEntry(attribute, classType.AsType());
                }
            }
        }
    }

    public class TypeCache<TKeyType, TAttributeType> : TypeCacheBase<TAttributeType>
        where TKeyType : class
        where TAttributeType : TypeCacheAttribute
    {
        /// <summary>
        /// Keyed by object, so lookups rely on the key's own Equals and GetHashCode; it stays null
        /// until the first lookup triggers the scan.
        /// </summary>
        internal IDictionary<object, TypeCacheEntry<TAttributeType>> Cache;

        private readonly object cacheLock = new object();

        public TypeCache(Assembly assembly) : base(assembly)
        {
        }

        public TypeCache(Assembly assembly, Predicate<TAttributeType> condition) : base(assembly, condition)
        {
        }

        protected override void CreateCache()
        {
            Cache = new Dictionary<object, TypeCacheEntry<TAttributeType>>();
        }

        protected override void AddCacheEntry(TAttributeType attribute, Type type)
        {
            // The indexer overwrites existing keys, so when two classes share a key, the one
            // scanned later replaces the earlier entry.
            Cache[attribute.Key] = new TypeCacheEntry<TAttributeType>(attribute, type);
        }

        public TypeCacheEntry<TAttributeType> GetCacheEntry(TKeyType key)
        {
            // The first lookup triggers the assembly scan. The check and scan run under a lock, so
            // concurrent first calls wait for one complete scan.
            lock (cacheLock)
            {
                if (Cache == null)
                {
                    ReadTypes();
                }
            }

            TypeCacheEntry<TAttributeType> cacheEntry;
            // A null key makes this dictionary lookup throw ArgumentNullException instead of
            // returning null.
            if (Cache.TryGetValue(key, out cacheEntry))
            {
                return cacheEntry;
            }

            return null;
        }

        /// <summary>
        /// Returns null both when the key is unknown and when no scan entry matched it.
        /// </summary>
        public virtual TAttributeType GetAttribute(TKeyType key)
        {
            var cacheEntry = GetCacheEntry(key);
            if (cacheEntry == null)
            {
                return null;
            }

            return cacheEntry.Attribute;
        }

        public virtual Type GetType(TKeyType key)
        {
            return GetCacheEntry(key)?.Type;
        }

        /// <summary>
        /// Triggers the same lazy scan as GetCacheEntry, so calling it first still fills the cache.
        /// </summary>
        public virtual bool ContainsCachedEntry(TKeyType key)
        {
            lock (cacheLock)
            {
                if (Cache == null)
                {
                    ReadTypes();
                }
            }

            return Cache.ContainsKey(key);
        }
    }

    public class MultipleTypeCache<TKeyType, TAttributeType> : TypeCacheBase<TAttributeType>
        where TKeyType : class
        where TAttributeType : TypeCacheAttribute
    {
        /// <summary>
        /// Each key maps to every matching class, in the order the scan met them.
        /// </summary>
        internal IDictionary<object, List<TypeCacheEntry<TAttributeType>>> Cache;

        private readonly object cacheLock = new object();

        public MultipleTypeCache(Assembly assembly) : base(assembly)
        {
        }

        public MultipleTypeCache(Assembly assembly, Predicate<TAttributeType> condition) : base(assembly, condition)
        {
        }

        protected override void CreateCache()
        {
            Cache = new Dictionary<object, List<TypeCacheEntry<TAttributeType>>>();
        }

        protected override void AddCacheEntry(TAttributeType attribute, Type type)
        {
            var entryKey = attribute.Key;
            List<TypeCacheEntry<TAttributeType>> cacheEntries;
            // The list for a key is created on its first attribute and reused afterwards, so
            // duplicate keys accumulate instead of overwriting.
            if (!Cache.TryGetValue(entryKey, out cacheEntries))
            {
                cacheEntries = new List<TypeCacheEntry<TAttributeType>>();
                Cache[entryKey] = cacheEntries;
            }
            cacheEntries.Add(new TypeCacheEntry<TAttributeType>(attribute, type));
        }

        public virtual TypeCacheEntry<TAttributeType> GetCacheEntry(TKeyType key, Predicate<TAttributeType> condition)
        {
            // The check and scan run under a lock, so concurrent first calls wait for one complete
            // scan.
            lock (cacheLock)
            {
                if (Cache == null)
                {
                    ReadTypes();
                }
            }

            List<TypeCacheEntry<TAttributeType>> cacheEntries;
            if (!Cache.TryGetValue(key, out cacheEntries))
            {
                return null;
            }

            // Returns the first entry whose attribute satisfies condition, or null when none does;
            // condition is invoked only when the key exists, so it must be non-null in that case.
            return cacheEntries.FirstOrDefault(typeCacheEntry => condition(typeCacheEntry.Attribute));
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public abstract class TypeCacheAttribute : Attribute
    {
        /// <summary>
        /// Used as the dictionary key, so it must be non-null and give consistent equality and hash
        /// codes.
        /// </summary>
        public abstract object Key { get; }
    }
}
