/*
 * Groups items under a pair of keys, keeping every item added for a pair in a list in insertion
 * order. The outer dictionary, the inner dictionaries and the lists are all created on demand by
 * Add. Duplicates are kept, and Clear is the only way to remove anything.
 */
using System.Collections.Generic;

namespace VelreRa.Collection
{
    public class TwoLevelKeyedSet<TKey1, TKey2, TItem>
    {
        private readonly Dictionary<TKey1, Dictionary<TKey2, List<TItem>>> _items;
        private readonly IEqualityComparer<TKey2> _comparer2;

        public TwoLevelKeyedSet(IEqualityComparer<TKey1> comparer1 = null, IEqualityComparer<TKey2> comparer2 = null)
        {
            _comparer2 = comparer2 ?? EqualityComparer<TKey2>.Default;
            _items = new Dictionary<TKey1, Dictionary<TKey2, List<TItem>>>(comparer1 ?? EqualityComparer<TKey1>.Default);
        }

        public void Add(TKey1 key1, TKey2 key2, TItem item)
        {
            Dictionary<TKey2, List<TItem>> firstLevelDictionary;
            if (!_items.TryGetValue(key1, out firstLevelDictionary))
            {
                firstLevelDictionary = new Dictionary<TKey2, List<TItem>>(_comparer2);
                _items[key1] = firstLevelDictionary;
            }

            List<TItem> itemsList;
            if (!firstLevelDictionary.TryGetValue(key2, out itemsList))
            {
                itemsList = new List<TItem>();
                firstLevelDictionary[key2] = itemsList;
            }

            // Duplicates are appended: calling Add(a, x, 1) twice leaves the list [1, 1].
            itemsList.Add(item);
        }

        public bool TryGet(TKey1 key1, TKey2 key2, out IReadOnlyList<TItem> items)
        {
            Dictionary<TKey2, List<TItem>> firstLevelDictionary;
            List<TItem> secondLevelList;
            if (_items.TryGetValue(key1, out firstLevelDictionary) && firstLevelDictionary.TryGetValue(key2, out secondLevelList))
            {
                // The live list is returned, so later Adds for the pair appear in it. A list that
                // is found always has at least one item, because Add creates a list only just
                // before adding to it.
                items = secondLevelList;
                return true;
            }

            items = null;
            return false;
        }

        public void Clear()
        {
            // Lists returned earlier by TryGet keep their contents, because only the references
            // held here are dropped.
            _items.Clear();
        }
    }
}
