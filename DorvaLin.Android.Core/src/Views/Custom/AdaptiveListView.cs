/*
 * Shows a bound sequence as a vertical LinearLayout with one inflated child view per item. Setting
 * ItemsSource, or any change notification from it, clears and rebuilds every child once
 * ViewChangeSynchronizer allows view changes. A subclass supplies the bindings for each newly
 * created item view. Child click, long-click and icon-click events run through shared handlers.
 * These handlers are removed when children are cleared or the view leaves the window, and re-added
 * when it returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using VelreRa.Extensions;
using Cirrious.MvvmCross.Binding.Attributes;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.WeakSubscription;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Custom
{
	public abstract class AdaptiveListView<TItemViewModelType, TItemView> : LinearLayout, IListViewBase
		where TItemView : BindingOwnerListViewItem
	{
		/// <summary>
		/// Weak subscription to the current source's change notifications, replaced whenever the
		/// source is replaced.
		/// </summary>
		private IDisposable _subscription;
		/// <summary>
		/// Child activated by the last click in single-choice mode; reset on every rebuild so a
		/// removed view is never deactivated later.
		/// </summary>
		private View _previousSelection;
		private IEnumerable<TItemViewModelType> _itemsSource;

		/// <summary>
		/// Called only for item views without a binding context; views that already have one just
		/// get their DataContext replaced.
		/// </summary>
		protected abstract void CreateBindingsForItem(TItemView view, TItemViewModelType viewModel);

		[MvxSetToNullAfterBinding]
		public IEnumerable<TItemViewModelType> ItemsSource
		{
			get { return _itemsSource; }
			set { SetItemsSource(value); }
		}

		public virtual int ItemTemplateId { get; set; }
		public ICommand ItemClick { get; set; }
		
		public override bool Enabled
		{
			get { return base.Enabled; }
			set
			{
				base.Enabled = value;
				// Pushes the new state to existing children; children created later take it in
				// CreateItemView.
				UpdateChildrenEnabledState();
			}
		}

		public event ListViewEventHandler ListItemClick;
		public event ListViewEventHandler ListItemLongClick;
		public event ListViewEventHandler ListItemIconClick;
		public ChoiceMode ChoiceMode { get; set; }
		
		protected AdaptiveListView(Context context) : base(context)
		{
			Initialize();
		}
		
		protected AdaptiveListView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}
		
		protected AdaptiveListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			Initialize();
		}

		private void Initialize()
		{
			Orientation = Orientation.Vertical;
		}

		protected virtual void SetItemsSource(IEnumerable<TItemViewModelType> value)
		{
			// Reference equality: assigning the same collection again neither rebuilds nor
			// resubscribes.
			if (_itemsSource == value) return;

			// Disposing first stops changes in the previously bound collection from rebuilding
			// this view.
			if (_subscription != null)
			{
				_subscription.Dispose();
				_subscription = null;
			}

			_itemsSource = value;

			// Not awaited, so the rebuild can finish after this setter returns; the subscription
			// below is set up without waiting for it.
			RecreateItemViewsAsync().Forget();

			var collection = _itemsSource as INotifyCollectionChanged;
			if (collection != null)
				_subscription = collection.WeakSubscribe(OnItemsSourceCollectionChanged);
		}

		private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Every kind of change, even a single add, rebuilds all children rather than updating
			// one.
			RecreateItemViewsAsync().Forget();
		}

		private async Task RecreateItemViewsAsync()
		{
			// Children are cleared and rebuilt only after this wait, from whatever _itemsSource
			// holds at that moment.
			await ViewChangeSynchronizer.WaitUntilViewChangesAllowed();

			// Handlers are detached before removal so removed views can no longer call back into
			// this list.
			UnregisterAllListItems();
			RemoveAllViews();
			
			// A null or empty source leaves the list with no children.
			if ((_itemsSource == null) || !ItemsSource.Any())
				return;

			foreach (var item in _itemsSource)
			{
				var child = CreateItemView(item);
				AddView(child);
			}
		}
		
		private View CreateItemView(TItemViewModelType viewModel)
		{
			var templateId = GetItemTemplateIdForItem(viewModel);

			// attachToRoot is false so the view gets this layout's params but is added by the
			// caller with AddView.
			var view = LayoutInflater.From(Context).Inflate(templateId, this, false);
			// Each item starts clickable and not activated; Activated is what marks the selected
			// item.
			view.Clickable = true;
			view.Focusable = true;
			view.Enabled = true;
			view.Activated = false;
			view.FocusableInTouchMode = false;

			var listItem = view as TItemView;
			if (listItem != null)
			{
				// A view that already has a binding context only gets its data context swapped;
				// otherwise a new context is created and the subclass binds it.
				if (listItem.BindingContext != null) 
					listItem.DataContext = viewModel;
				else
				{
					listItem.BindingContext = new MvxAndroidBindingContext(Context, null, viewModel);
					CreateBindingsForItem(listItem, viewModel);
				}
			}

			view.Click += OnItemClick;
			view.LongClick += OnItemLongClick;
			var interactiveListViewItem = view as IListViewItemWithInteractiveIcon;
			if (interactiveListViewItem != null)
			{
				interactiveListViewItem.IconClick += OnItemIconClick;
			}

			// Keeps new children disabled when the list itself is disabled, for example after a
			// rebuild while Enabled is false.
			view.Enabled = view.Enabled && Enabled;
			return view;
		}

		protected virtual int GetItemTemplateIdForItem(TItemViewModelType viewModel)
		{
			return ItemTemplateId;
		}

		/// <summary>
		/// Position is the child index, which equals the item's index in the source because
		/// children are added in source order.
		/// </summary>
		protected void SelectItemAtPosition(int position)
		{
			var child = GetChildAt(position);
			if (child != null)
			{
				child.RequestFocus();
				child.Activated = true;
			}
		}
		
		private void OnItemClick (object sender, EventArgs eventArgs)
		{
			var listItem = sender as TItemView;

			// In single-choice mode only a sender that is a TItemView is selected.
			if (ChoiceMode == ChoiceMode.Single && listItem != null)
				SelectItem (listItem);

			if (listItem != null)
				OnListItemClick(this, listItem);

			// Runs on every click, with the item's data context or null when the sender is not a
			// TItemView.
			ItemClick?.Execute(listItem?.BindingContext.DataContext);
		}

		private void OnItemLongClick (object sender, LongClickEventArgs eventArgs)
		{
			var listItem = sender as TItemView;

			if (listItem != null)
				OnListItemLongClick(this, listItem);
		}
		
		private void OnItemIconClick (object sender, EventArgs eventArgs)
		{
			var listItem = sender as TItemView;

			if (listItem != null)
				OnListItemIconClick(this, listItem);
		}

		/// <summary>
		/// Deactivating the previous child first keeps at most one child activated by clicks.
		/// </summary>
		private void SelectItem(TItemView listItem)
		{
			if (_previousSelection != null)
				_previousSelection.Activated = false;
			
			listItem.Activated = true;
			_previousSelection = listItem;
		}

		private void UpdateChildrenEnabledState()
		{
			for (int i = 0; i < ChildCount; i++)
			{
				var child = GetChildAt(i);

				if (child != null)
					child.Enabled = Enabled;
			}
		}

		private void UnregisterAllListItems()
		{
			_previousSelection = null;

			for (var i = ChildCount - 1; i >= 0; i--)
			{
				var view = GetChildAt(i);
				if (view != null)
				{
					view.Click -= OnItemClick;
					view.LongClick -= OnItemLongClick;
					
					var listItem = view as IListViewItemWithInteractiveIcon;
					if (listItem != null)
						listItem.IconClick -= OnItemIconClick;
				}
			}
		}

		/// <summary>
		/// Only handlers and the selection are dropped here; the child views stay in place for
		/// reattachment.
		/// </summary>
		protected override void OnDetachedFromWindow()
		{
			base.OnDetachedFromWindow();
			UnregisterAllListItems();
		}

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();
			// Restores the handlers that detaching removed, on the same kept children.
			RegisterAllListItems();
		}

		private void RegisterAllListItems()
		{
			for (var i = 0; i < ChildCount; i++)
			{
				var view = GetChildAt(i);
				if (view == null)
					continue;

				// Removing first keeps each handler attached only once.
				view.Click -= OnItemClick;
				view.Click += OnItemClick;
				view.LongClick -= OnItemLongClick;
				view.LongClick += OnItemLongClick;

				var listItem = view as IListViewItemWithInteractiveIcon;
				if (listItem != null)
				{
					listItem.IconClick -= OnItemIconClick;
					listItem.IconClick += OnItemIconClick;
				}
			}
		}
		
		/// <summary>
		/// Overrides that skip the base call stop the public event from firing.
		/// </summary>
		protected virtual void OnListItemClick(IListViewBase listView, TItemView listViewItem)
		{
			ListItemClick?.Invoke(listView, listViewItem);
		}
		
		protected virtual void OnListItemLongClick(IListViewBase listView, TItemView listViewItem)
		{
			ListItemLongClick?.Invoke(listView, listViewItem);
		}

		protected virtual void OnListItemIconClick(IListViewBase listview, TItemView listviewitem)
		{
			ListItemIconClick?.Invoke(listview, listviewitem);
		}
	}
}
