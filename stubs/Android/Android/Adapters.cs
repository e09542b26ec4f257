// Stand-in for the Android host API: list adapters (IAdapter, IListAdapter, BaseAdapter, data set observers) and the
// adapter of a list or grid view. With no scrolling screen, a list view shows every item: it asks the adapter for
// the view of each one whenever the adapter or its data changes. Long taps and scrolling reach the list's events.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Database
{
    [Register("android/database/DataSetObserver", DoNotGenerateAcw = true)]
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged()
        {
        }

        public virtual void OnInvalidated()
        {
        }
    }
}

namespace Android.Widget
{
    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2,
    }

    [Register("android/widget/Adapter", "", "Android.Widget.IAdapterInvoker")]
    public interface IAdapter : IJavaObject
    {
        int Count { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);

        void RegisterDataSetObserver(DataSetObserver observer);

        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    [Register("android/widget/ListAdapter", "", "Android.Widget.IListAdapterInvoker")]
    public interface IListAdapter : IAdapter
    {
        bool IsEnabled(int position);
    }

    [Register("android/widget/BaseAdapter", DoNotGenerateAcw = true)]
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

        protected BaseAdapter()
        {
        }

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual bool IsEnabled(int position) => true;

        public virtual void NotifyDataSetChanged()
        {
            // Observers are told in the order they registered; Android's DataSetObservable tells
            // them from the last registered to the first.
            foreach (var observer in _observers.ToArray())
            {
                observer.OnChanged();
            }
        }

        /// <summary>
        /// Android throws IllegalStateException when an observer is already registered and
        /// IllegalArgumentException for null; this stub adds it again, or adds null.
        /// </summary>
        public void RegisterDataSetObserver(DataSetObserver observer) => _observers.Add(observer);

        /// <summary>
        /// Android throws IllegalStateException for an observer that was never registered; here the
        /// call does nothing.
        /// </summary>
        public void UnregisterDataSetObserver(DataSetObserver observer) => _observers.Remove(observer);
    }

    public abstract partial class AbsListView
    {
        IListAdapter _adapter;

        public event EventHandler<ScrollEventArgs> Scroll;

        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        public virtual ChoiceMode ChoiceMode { get; set; }

        public virtual IListAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                _adapter?.UnregisterDataSetObserver(Observer);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(Observer);
                // A view is made for every item at once; Android's list views make only the views
                // that fit on screen, during layout.
                ShowItems();
            }
        }

        ItemsObserver Observer => _itemsObserver ??= new ItemsObserver(this);

        ItemsObserver _itemsObserver;

        // Every item's view, made anew (the previous view of the same position is handed back for reuse).
        void ShowItems()
        {
            var old = new List<View>();
            for (int i = 0; i < ChildCount; i++)
            {
                old.Add(GetChildAt(i));
            }
            RemoveAllViews();
            int count = _adapter?.Count ?? 0;
            for (int position = 0; position < count; position++)
            {
                var view = _adapter.GetView(position, position < old.Count ? old[position] : null, this);
                if (view != null)
                {
                    AddView(view);
                }
            }
            Scroll?.Invoke(this, new ScrollEventArgs(this, 0, ChildCount, count));
        }

        public virtual bool PerformItemLongClick(View view, int position, long id)
        {
            var handler = ItemLongClick;
            if (handler == null)
            {
                return false;
            }
            var args = new ItemLongClickEventArgs(true, this, view, position, id);
            handler(this, args);
            return args.Handled;
        }

        sealed class ItemsObserver : DataSetObserver
        {
            readonly AbsListView _list;

            public ItemsObserver(AbsListView list)
            {
                _list = list;
            }

            public override void OnChanged() => _list.ShowItems();
        }

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
            {
                View = view;
                FirstVisibleItem = firstVisibleItem;
                VisibleItemCount = visibleItemCount;
                TotalItemCount = totalItemCount;
            }

            public AbsListView View { get; }

            public int FirstVisibleItem { get; }

            public int VisibleItemCount { get; }

            public int TotalItemCount { get; }
        }
    }

    public abstract partial class AdapterView
    {
        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id)
            {
                Handled = handled;
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public bool Handled { get; set; }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }
    }

    [Register("android/widget/GridView", DoNotGenerateAcw = true)]
    public partial class GridView : AbsListView
    {
        public GridView(Context context)
            : base(context)
        {
        }

        public GridView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public virtual int NumColumns { get; set; } = 1;
    }
}
