/*
 * Wraps an Android ListView around a BindableAdapter so that a view model can supply items, a row
 * template and a click command through bindings. Assigning Adapter first runs BeforeAdapterChange,
 * which moves the ItemViewCreated subscription to the new adapter and copies ItemsSource and
 * ItemTemplateId from the old adapter to the new one. A new items source waits on
 * ViewChangeSynchronizer before it reaches the adapter. Row clicks, long clicks and icon clicks
 * become the ListItemClick, ListItemLongClick and ListItemIconClick events when the row is a
 * BindingOwnerListViewItem, and a plain click also runs ItemClickCommand with the row's raw item.
 * Handlers are taken off on detach and put back on attach.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using VelreRa.Extensions;
using Cirrious.MvvmCross.Binding.Attributes;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class BindableListView : ListView, IListViewBase
    {
        /// <summary>
        /// Typed view of the base adapter: the getter yields null when the base holds an adapter of
        /// another type. The setter does nothing when the same instance is assigned again, which
        /// also keeps ItemViewCreated from being subscribed twice.
        /// </summary>
        public BindableAdapter Adapter
        {
            get
            {
                return base.Adapter as BindableAdapter;
            }
            set
            {
                BindableAdapter adapter = this.Adapter;
                if (adapter == value)
                    return;
                // Runs before the base adapter changes, so the old adapter is still reachable and
                // its items and template can be copied.
                this.BeforeAdapterChange(adapter, value);
                base.Adapter = (IListAdapter)value;
            }
        }

        /// <summary>
        /// Reads go straight to the adapter, so an adapter must be set before this is read.
        /// </summary>
        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            get
            {
                return this.Adapter.ItemsSource;
            }
            set
            {
                // A null source is ignored and the adapter keeps its previous items; any other
                // value is handed on asynchronously, and the setter returns before the adapter
                // sees it.
                if (null != value)
                    this.SetItemsSourceSynchronizedAsync(value).Forget();
            }
        }

        public int ItemTemplateId
        {
            get
            {
                // A template id the adapter has not set (null) reads as 0.
                return this.Adapter.ItemTemplateId ?? 0;
            }
            set
            {
                this.Adapter.ItemTemplateId = value;
            }
        }

        /// <summary>
        /// Run on a plain item click with the adapter's raw item at the clicked position; see
        /// ExecuteCommandOnItem.
        /// </summary>
        public ICommand ItemClickCommand { get; set; }

        public event ListViewEventHandler ListItemClick;

        public event ListViewEventHandler ListItemLongClick;

        public event ListViewEventHandler ListItemIconClick;

        public BindableListView(Context context)
          : base(context)
        {
            this.SetupItemClickListeners();
        }

        public BindableListView(Context context, IAttributeSet attrs)
          : base(context, attrs)
        {
            this.SetupItemClickListeners();
        }

        public BindableListView(Context context, IAttributeSet attrs, int defStyleAttr)
          : base(context, attrs, defStyleAttr)
        {
            this.SetupItemClickListeners();
        }

        /// <summary>
        /// Raw item from the adapter for a zero-based position, the same lookup
        /// ExecuteCommandOnItem uses.
        /// </summary>
        public object GetItemInPosition(int position)
        {
            return this.Adapter.GetRawItem(position);
        }

        protected void SetupItemClickListeners()
        {
            // Subscribed in the constructor, removed on detach and subscribed again when the
            // view is attached to a window.
            this.ItemClick += new EventHandler<ItemClickEventArgs>(this.OnItemClick);
            this.ItemLongClick += new EventHandler<ItemLongClickEventArgs>(this.OnItemLongClick);
        }

        /// <summary>
        /// Raised by the adapter for each row view it creates; only rows implementing
        /// IListViewItemWithInteractiveIcon get their IconClick wired to OnItemIconClick.
        /// </summary>
        private void OnItemViewCreated(IBindableAdapter sender, View itemview)
        {
            if (!(itemview is IListViewItemWithInteractiveIcon itemWithInteractiveIcon))
                return;
            itemWithInteractiveIcon.IconClick += new EventHandler(this.OnItemIconClick);
        }

        private void OnItemClick(object sender, ItemClickEventArgs eventArgs)
        {
            // The event needs a BindingOwnerListViewItem, but the command below runs for any row
            // view.
            if (eventArgs.View is BindingOwnerListViewItem view)
                this.OnListItemClick((IListViewBase)this, view);
            this.ExecuteCommandOnItem(this.ItemClickCommand, eventArgs.Position);
        }

        private void OnItemLongClick(object sender, ItemLongClickEventArgs eventArgs)
        {
            if (eventArgs.View is BindingOwnerListViewItem view)
                this.OnListItemLongClick((IListViewBase)this, view);
        }

        private void OnItemIconClick(object sender, EventArgs eventArgs)
        {
            if (sender is BindingOwnerListViewItem view)
                this.OnListItemIconClick((IListViewBase)this, view);
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Removing before adding leaves exactly one subscription, whether the handlers are
            // still in place from the constructor or were removed by an earlier detach; delegates
            // built from the same instance method compare equal, so the removal matches.
            this.ItemClick -= new EventHandler<ItemClickEventArgs>(this.OnItemClick);
            this.ItemLongClick -= new EventHandler<ItemLongClickEventArgs>(this.OnItemLongClick);
            this.SetupItemClickListeners();
            if (null != this.Adapter)
            {
                // Same remove-then-add step for the adapter's ItemViewCreated, which
                // BeforeAdapterChange may already have subscribed.
                this.Adapter.ItemViewCreated -= new BindableAdapterItemEventHandler(this.OnItemViewCreated);
                this.Adapter.ItemViewCreated += new BindableAdapterItemEventHandler(this.OnItemViewCreated);
            }
        }

        protected override void OnDetachedFromWindow()
        {
            this.ItemClick -= new EventHandler<ItemClickEventArgs>(this.OnItemClick);
            this.ItemLongClick -= new EventHandler<ItemLongClickEventArgs>(this.OnItemLongClick);
            // The adapter subscription is removed too, so a detached list no longer hears about
            // new row views.
            if (null != this.Adapter)
                this.Adapter.ItemViewCreated -= new BindableAdapterItemEventHandler(this.OnItemViewCreated);
            base.OnDetachedFromWindow();
        }

        /// <summary>
        /// Does nothing when there is no command, when the position has no raw item, or when
        /// CanExecute rejects the item; otherwise runs the command with that item.
        /// </summary>
        protected virtual void ExecuteCommandOnItem(ICommand command, int position)
        {
            if (null == command)
                return;
            object rawItem = this.Adapter.GetRawItem(position);
            if (null == rawItem || !command.CanExecute(rawItem))
                return;
            command.Execute(rawItem);
        }

        /// <summary>
        /// Moves the ItemViewCreated handler from the old adapter to the new one. ItemsSource and
        /// ItemTemplateId are copied only when both adapters are non-null, so a first adapter
        /// starts empty and clearing the adapter copies nothing.
        /// </summary>
        protected virtual void BeforeAdapterChange(
          BindableAdapter oldAdapter,
          BindableAdapter newAdapter)
        {
            if (null != oldAdapter)
                oldAdapter.ItemViewCreated -= new BindableAdapterItemEventHandler(this.OnItemViewCreated);
            if (null != newAdapter)
                newAdapter.ItemViewCreated += new BindableAdapterItemEventHandler(this.OnItemViewCreated);
            if (null == oldAdapter || null == newAdapter)
                return;
            newAdapter.ItemsSource = oldAdapter.ItemsSource;
            newAdapter.ItemTemplateId = oldAdapter.ItemTemplateId;
        }

        private async Task SetItemsSourceSynchronizedAsync(IEnumerable itemsSource)
        {
            // Waits until ViewChangeSynchronizer allows view changes before touching the adapter;
            // OnItemSourceChange runs only after the new source is in place.
            await ViewChangeSynchronizer.WaitUntilViewChangesAllowed();
            this.Adapter.ItemsSource = itemsSource;
            this.OnItemSourceChange();
        }

        /// <summary>
        /// Hook for subclasses, called after each new items source reaches the adapter; empty here.
        /// </summary>
        protected virtual void OnItemSourceChange()
        {
        }

        protected virtual void OnListItemClick(
          IListViewBase listView,
          BindingOwnerListViewItem listViewItem)
        {
            // The handler is copied to a local before the null check, so a subscriber that leaves
            // between the check and the call cannot cause a null invocation; the two methods below
            // follow the same pattern.
            ListViewEventHandler listItemClick = this.ListItemClick;
            if (null == listItemClick)
                return;
            listItemClick(listView, listViewItem);
        }

        protected virtual void OnListItemLongClick(
          IListViewBase listView,
          BindingOwnerListViewItem listViewItem)
        {
            ListViewEventHandler itemLongClick = this.ListItemLongClick;
            if (null == itemLongClick)
                return;
            itemLongClick(listView, listViewItem);
        }

        protected virtual void OnListItemIconClick(
          IListViewBase listview,
          BindingOwnerListViewItem listviewitem)
        {
            ListViewEventHandler listItemIconClick = this.ListItemIconClick;
            if (null == listItemIconClick)
                return;
            listItemIconClick(listview, listviewitem);
        }
    }
}
