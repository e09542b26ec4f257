/*
 * Wraps a plain Dictionary and raises CollectionChanged for each change made through the indexer
 * setter, Add, Remove or Clear. Reads, Keys, Values and enumeration pass straight to the inner
 * dictionary. Each event is raised only after the inner dictionary is updated, so handlers already
 * see the new state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace VelreRa.Collection
{
    /// <summary>
    /// A dictionary that reports each change: adding a key raises Add with the new pair, setting an
    /// existing key raises Replace with the new and the old pair, removing raises Remove with the
    /// removed pair, and Clear raises Reset.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged
    {
        private readonly Dictionary<TKey, TValue> _dictionary;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public ObservableDictionary()
        {
            _dictionary = new Dictionary<TKey, TValue>();
        }

        public ObservableDictionary(IDictionary<TKey, TValue> dictionary)
        {
            // The pairs are copied, so later changes to the source are neither seen nor reported;
            // a null source throws ArgumentNullException.
            _dictionary = new Dictionary<TKey, TValue>(dictionary);
        }

        public TValue this[TKey key]
        {
            // A missing key throws KeyNotFoundException; use TryGetValue to probe.
            get { return _dictionary[key]; }
            set
            {
                // Looking the key up first decides between Replace and Add. Setting "A" from 1 to
                // 2 reports new (A,2) and old (A,1), while a new key goes through Add.
                if (_dictionary.TryGetValue(key, out var oldValue))
                {
                    _dictionary[key] = value;
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                        new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, oldValue)));
                }
                else
                {
                    Add(key, value);
                }
            }
        }

        public ICollection<TKey> Keys => _dictionary.Keys;

        public ICollection<TValue> Values => _dictionary.Values;

        public int Count => _dictionary.Count;

        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            // Adding before raising means a duplicate key throws ArgumentException from the inner
            // dictionary and no event is raised.
            _dictionary.Add(key, value);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value)));
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public bool Remove(TKey key)
        {
            // The old value is read before removal so the Remove event can carry the removed pair;
            // a missing key returns false and raises nothing.
            if (!_dictionary.TryGetValue(key, out var oldValue))
            {
                return false;
            }

            _dictionary.Remove(key);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new KeyValuePair<TKey, TValue>(key, oldValue)));
            return true;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes only when both key and value match, with the value's default equality; a key
            // holding another value stays and gives false.
            return Contains(item) && Remove(item.Key);
        }

        public void Clear()
        {
            _dictionary.Clear();
            // Reset is raised even when the dictionary was already empty.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>) _dictionary).Contains(item);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>) _dictionary).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // The inner enumerator is handed out, so changing the dictionary while enumerating
            // throws as it would for Dictionary.
            return _dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs eventArgs)
        {
            // Handlers run synchronously on the thread that made the change, and with none
            // attached nothing is raised.
            CollectionChanged?.Invoke(this, eventArgs);
        }
    }
}
