/*
 * Groups items into a hash set per key. Add creates a key's set on first use, and Remove drops a
 * key once its set is empty, so each stored key holds at least one item.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelreRa.Collection {
	public class KeyedSet<TKey, TItem> {
		private readonly Dictionary<TKey, HashSet<TItem>> _items;

		public IEnumerable<TKey> Keys => _items.Keys;

		public KeyedSet(IEqualityComparer<TKey> comparer = null) {
			_items = new Dictionary<TKey, HashSet<TItem>>(comparer ?? EqualityComparer<TKey>.Default);
		}

		public void Add(TKey key, TItem item) {
			if (!_items.TryGetValue(key, out HashSet<TItem> set)) {
				set = new HashSet<TItem>();
				_items[key] = set;
			}

			set.Add(item);
		}

		public bool TryGet(TKey key, out IReadOnlyCollection<TItem> items) {
			if (_items.TryGetValue(key, out HashSet<TItem> set)) {
				// This hands out the live set rather than a copy, so later Add or Remove calls on
				// this key show through it.
				items = set;
				return true;
			}

			items = null;
			return false;
		}

		public bool Any() => _items.Any();

		public IEnumerable<TItem> GetAll() {
			return _items.Values.SelectMany(items => items);
		}

		public bool Remove(TKey key, TItem item) {
			if (!_items.TryGetValue(key, out HashSet<TItem> set))
				return false;
			bool wasRemoved = set.Remove(item);
			// Dropping an emptied set keeps Keys and Any limited to keys that still hold items.
			if (wasRemoved && !set.Any()) {
				_items.Remove(key);
			}

			return wasRemoved;
		}

		public bool RemoveAll(TItem item) {
			bool wasRemoved = false;
			// The keys are copied first because Remove may delete dictionary entries mid-loop.
			foreach (var key in Keys.ToArray()) {
				wasRemoved |= Remove(key, item);
			}
			return wasRemoved;
		}

		public bool Clear(TKey key) {
			return _items.Remove(key);
		}

		public void Clear() => _items.Clear();
	}
}
