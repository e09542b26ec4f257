using System;
using System.Collections.Generic;

namespace VelreRa.Extensions
{
    public static class DictionaryExtensions
    {
        #region Methods

        /// <summary>Adds a collection of items to an <see cref="IDictionary{TKey, TValue}"/> instance.</summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="target">The target dictionary.</param>
        /// <param name="source">A collection of items to add.</param>
        public static void AddMany<TKey, TValue>(this IDictionary<TKey, TValue> target, IDictionary<TKey, TValue> source)
        {
            // Indexer assignment overwrites existing keys, so source values replace target values
            // instead of throwing as Add would.
            foreach (var keyValue in source)
                target[keyValue.Key] = keyValue.Value;
        }

        /// <summary>Adds a collection of items to an <see cref="IDictionary{TKey, TValue}"/> instance.</summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="target">The target dictionary.</param>
        /// <param name="values">A collection of items to add.</param>
        /// <param name="keySelector">The selector which returns the key for each item.</param>
        public static void AddMany<TKey, TValue>(this IDictionary<TKey, TValue> target, IEnumerable<TValue> values, Func<TValue, TKey> keySelector)
        {
            // Items whose selected keys collide overwrite each other, so the last such item in the
            // sequence stays.
            foreach (var value in values)
                target[keySelector(value)] = value;
        }

        #endregion
    }
}
