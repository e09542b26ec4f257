/*
 * Connects a ListView to an IScrollHandler through a ScrollHandlerNotifier. The constructor hooks
 * the list's Scroll event and, when the adapter is an IBindableAdapter, its ItemsChanged event;
 * both forward to the current notifier. Each bound value replaces the notifier, and a notifier is
 * created only when the list itself implements IScrollableListView.
 */
using System;
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class ListScrollHandlerNotifierTargetBinding : MvxAndroidTargetBinding
    {
        private ScrollHandlerNotifier _scrollHandlerNotifier;

        private ListView ListView => Target as ListView;
        private IBindableAdapter Adapter => ListView?.Adapter as IBindableAdapter;

        public ListScrollHandlerNotifierTargetBinding(object target) : base(target)
        {
            ListView listView = ListView;
            if (listView != null)
            {
                listView.Scroll += ListOnScroll;
                // The adapter is read only here, so an adapter set on the list after the binding
                // is made is not listened to.
                if (Adapter != null)
                {
                    Adapter.ItemsChanged += AdapterOnItemsChanged;
                }
            }
        }

        public override Type TargetType => typeof(IScrollHandler);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            // Dispose of any existing ScrollHandlerNotifier 

            if (_scrollHandlerNotifier != null)
            {
                // Disposing before replacing means at most one notifier exists for this binding.
                _scrollHandlerNotifier.Dispose();
                _scrollHandlerNotifier = null;
            }

            var scrollableView = ListView as IScrollableListView;

            // It is not valid to bind to IScrollHandler and have the listview not support IScrollableListView 

            if (scrollableView != null)
            {
                var scrollHandler = value as IScrollHandler;

                if (scrollHandler != null)
                    _scrollHandlerNotifier = new ScrollHandlerNotifier(scrollableView, scrollHandler);
            }
        }

        private void AdapterOnItemsChanged(IBindableAdapter adapter, bool itemsValid)
        {
            // Item changes reported as not valid are ignored.
            if (itemsValid)
                _scrollHandlerNotifier?.OnItemsChanged();
        }

        private void ListOnScroll(object sender, AbsListView.ScrollEventArgs eventArgs)
        {
            // Fires on every scroll callback; with no notifier bound it does nothing.
            _scrollHandlerNotifier?.OnScrollRangeChanged();
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (ListView != null)
                {
                    ListView.Scroll -= ListOnScroll;
                }

                // Adapter is read again here, so the handler is removed from whichever adapter the
                // list holds at disposal.
                if (Adapter != null)
                {
                    Adapter.ItemsChanged -= AdapterOnItemsChanged;
                }

                _scrollHandlerNotifier?.Dispose();
                _scrollHandlerNotifier = null;
            }
            
            base.Dispose(isDisposing);
        }
    }
}
