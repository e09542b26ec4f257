using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace VelreRa.Collection
{
    /// <summary>
    /// An observable collection that takes many items at once and reports them as one change
    /// (Reset) instead of one notification per item.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            var added = false;
            foreach (var item in items)
            {
                Items.Add(item);
                added = true;
            }

            if (added)
            {
                RaiseReset();
            }
        }

        /// <summary>
        /// Makes the collection hold exactly the given items, in their order. An item equal
        /// (by the comparer) to one already held keeps the held instance; when nothing changes,
        /// no notification is raised.
        /// </summary>
        public void ReplaceRange(IEnumerable<T> items, IEqualityComparer<T> equalityComparer)
        {
            var current = Items.ToList();
            var replacement = items.Select(item =>
            {
                var index = current.FindIndex(existing => equalityComparer.Equals(existing, item));
                return index >= 0 ? current[index] : item;
            }).ToList();

            if (replacement.Count == current.Count
                && replacement.Zip(current, (newItem, oldItem) => ReferenceEquals(newItem, oldItem) || Equals(newItem, oldItem)).All(same => same))
            {
                return;
            }

            Items.Clear();
            foreach (var item in replacement)
            {
                Items.Add(item);
            }

            RaiseReset();
        }

        private void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
