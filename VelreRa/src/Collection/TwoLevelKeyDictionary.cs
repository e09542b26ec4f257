/*
 * Maps a pair of keys to one item by nesting one inner dictionary per first key inside an outer
 * dictionary. Set creates an inner dictionary the first time its first key appears, and every
 * inner dictionary shares one second-key comparer. Lookups go through the outer dictionary and
 * then the inner one, while Keys and enumeration flatten the nesting into tuples.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VelreRa.Collection
{
    public class TwoLevelKeyDictionary<TKey1, TKey2, TItem> : IEnumerable<Tuple<TKey1, TKey2, TItem>>
    {
        private readonly Dictionary<TKey1, Dictionary<TKey2, TItem>> _items;
        private readonly IEqualityComparer<TKey2> _comparer2;

        public TwoLevelKeyDictionary(IEqualityComparer<TKey1> keyEqualityComparer1 = null, IEqualityComparer<TKey2> keyEqualityComparer2 = null)
        {
            // Null comparers fall back to default equality, so both arguments may be omitted.
            _comparer2 = keyEqualityComparer2 ?? EqualityComparer<TKey2>.Default;
            _items = new Dictionary<TKey1, Dictionary<TKey2, TItem>>(keyEqualityComparer1 ?? EqualityComparer<TKey1>.Default);
        }

        /// <summary>
        /// Same as Set, for index initializers such as { [key1, key2] = item }.
        /// </summary>
        public TItem this[TKey1 key1, TKey2 key2]
        {
            set { Set(key1, key2, value); }
        }

        public void Set(TKey1 key1, TKey2 key2, TItem item)
        {
            Dictionary<TKey2, TItem> itemsDictionary;
            if (!_items.TryGetValue(key1, out itemsDictionary))
            {
                itemsDictionary = new Dictionary<TKey2, TItem>(_comparer2);
                _items[key1] = itemsDictionary;
            }

            // Assigning through the indexer overwrites the item already stored for the same pair,
            // with no exception.
            itemsDictionary[key2] = item;
        }

        public void Add(TKey1 key1, TKey2 key2, TItem item)
        {
            // Together with IEnumerable, this Add lets collection initializers such as { { k1, k2,
            // item } } compile; a duplicate pair overwrites instead of throwing.
            Set(key1, key2, item);
        }

        public bool TryGetValue(TKey1 key1, TKey2 key2, out TItem item)
        {
            Dictionary<TKey2, TItem> itemsDictionary;
            if (!_items.TryGetValue(key1, out itemsDictionary))
            {
                item = default(TItem);
                return false;
            }

            return itemsDictionary.TryGetValue(key2, out item);
        }

        public IEnumerable<TKey1> FirstLevelKeys
        {
            get
            {
                return _items.Keys;
            }
        }

        public IEnumerable<Tuple<TKey1, TKey2>> Keys
        {
            get
            {
                // This is evaluated lazily on each enumeration: for {a: {x, y}, b: {z}} it yields
                // (a,x), (a,y), (b,z), and calling Set while enumerating throws.
                return _items.SelectMany(firstLevel => firstLevel.Value.Keys, (firstLevel, secondLevelKey) => new Tuple<TKey1, TKey2>(firstLevel.Key, secondLevelKey));
            }
        }

        public bool TryGetSecondLevelItems(TKey1 key1, out IReadOnlyDictionary<TKey2, TItem> items)
        {
            Dictionary<TKey2, TItem> itemsDictionary;
            if (!_items.TryGetValue(key1, out itemsDictionary))
            {
                items = null;
                return false;
            }

            // This hands out the live inner dictionary, so later Sets under the same key1 show up
            // in it.
            items = itemsDictionary;
            return true;
        }

        public void Clear()
        {
            // Inner dictionaries handed out earlier keep their entries, because only the outer
            // references are dropped.
            _items.Clear();
        }

        public IEnumerator<Tuple<TKey1, TKey2, TItem>> GetEnumerator()
        {
            // Yields one tuple per stored item, in the same nested order as Keys.
            return _items.SelectMany(firstLevel => firstLevel.Value,
                (firstLevel, secondLevel) => new Tuple<TKey1, TKey2, TItem>(firstLevel.Key, secondLevel.Key, secondLevel.Value)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
