/*
 * Base for a vertical RecyclerView whose rows are bound to view models. The constructors create a
 * BindableRecyclerViewAdapter that builds rows with the subclass's CreateItemView and
 * CreateItemBindings, plus a layout manager that can scroll to one item on its first layout.
 * ItemsSource and ItemSelectedCommand pass through to that adapter and are dropped when there is
 * none. Selections turns one bool per item into selected indices on the adapter and makes the
 * first selected item the starting scroll target. On detach the adapter is marked to dispose
 * recycled holders, then removed and disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Cirrious.MvvmCross.Binding.Attributes;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public abstract class BindableRecyclerView<TItemView> : RecyclerView where TItemView : View, IBindingOwnerView
    {
        private ScrollableLinearLayoutManager _layoutManager;
        private bool[] _selections;

        /// <summary>
        /// Returns null when the RecyclerView holds no adapter or holds one of another type.
        /// </summary>
        public BindableRecyclerViewAdapter<TItemView> Adapter
        {
            get
            {
                return this.GetAdapter() as BindableRecyclerViewAdapter<TItemView>;
            }
            private set
            {
                BindableRecyclerViewAdapter<TItemView> adapter = this.Adapter;
                if (adapter == value)
                    return;
                // SwapAdapter is used only when one adapter replaces another; with false as the
                // second argument, existing views are not removed and recycled first. Setting the
                // first adapter or clearing it goes through SetAdapter.
                if (null != value && null != adapter)
                    this.SwapAdapter((RecyclerView.Adapter)value, false);
                else
                    this.SetAdapter((RecyclerView.Adapter)value);
                // The replaced adapter's ItemsSource is set to null, which unsubscribes it from
                // the old collection's change events.
                if (null == adapter)
                    return;
                adapter.ItemsSource = (IList)null;
            }
        }

        [MvxSetToNullAfterBinding]
        public IList ItemsSource
        {
            get
            {
                return this.Adapter?.ItemsSource;
            }
            set
            {
                if (null == this.Adapter)
                    return;
                this.Adapter.ItemsSource = value;
            }
        }

        public bool[] Selections
        {
            get
            {
                return this._selections;
            }
            set
            {
                this._selections = value;
                // Order matters: the adapter gets the selected indices first, then the first
                // selected index becomes the initial scroll target.
                this.UpdateSelections();
                this.SetInitialScrollPosition(value);
            }
        }

        private void UpdateSelections()
        {
            if (this._selections == null)
            {
                this.Adapter?.ClearSelections();
            }
            else
            {
                List<int> list = new List<int>();
                // Index i is selected when _selections[i] is true; for { false, true, true } the
                // adapter gets { 1, 2 }.
                for (int index = 0; index < this._selections.Length; ++index)
                {
                    if (this._selections[index])
                        list.Add(index);
                }
                this.Adapter?.SetSelections((IEnumerable<int>)list);
            }
        }

        private void SetInitialScrollPosition(bool[] selection)
        {
            if (selection == null || null == this._layoutManager)
                return;
            // First true entry, or -1 when none is true; { false, true, true } gives 1, and an
            // all-false array leaves any earlier scroll target in place.
            int firstSelectedIndex = Array.FindIndex<bool>(selection, (Predicate<bool>)(selected => selected));
            if (firstSelectedIndex < 0)
                return;
            // Takes effect only if the layout manager has not laid out yet; see OnLayoutChildren
            // below.
            this._layoutManager.InitialScrollPosition = new int?(firstSelectedIndex);
        }

        public ICommand ItemSelectedCommand
        {
            get
            {
                return this.Adapter?.ItemSelectedCommand;
            }
            set
            {
                if (null == this.Adapter)
                    return;
                this.Adapter.ItemSelectedCommand = value;
            }
        }

        protected abstract TItemView CreateItemView();

        protected abstract void CreateItemBindings(TItemView itemView);

        protected BindableRecyclerView(Context context)
          : base(context)
        {
            this.Setup();
        }

        protected BindableRecyclerView(Context context, IAttributeSet attrs)
          : base(context, attrs)
        {
            this.Setup();
        }

        protected BindableRecyclerView(Context context, IAttributeSet attrs, int defStyle)
          : base(context, attrs, defStyle)
        {
            this.Setup();
        }

        private void Setup()
        {
            // The factory and binding delegates are only stored here; the subclass's
            // CreateItemView and CreateItemBindings run later, when the adapter creates view
            // holders.
            this.Adapter = new BindableRecyclerViewAdapter<TItemView>(new Func<TItemView>(this.CreateItemView), new Action<TItemView>(this.CreateItemBindings));
            this._layoutManager = new ScrollableLinearLayoutManager(this.Context);
            this.SetLayoutManager((RecyclerView.LayoutManager)this._layoutManager);
        }

        protected override void OnDetachedFromWindow()
        {
            BindableRecyclerViewAdapter<TItemView> adapter = this.Adapter;
            // Set before the adapter is removed, so holders recycled from this point on are
            // disposed by the adapter.
            adapter?.EnableDetachedItemDisposal();
            this.Adapter = (BindableRecyclerViewAdapter<TItemView>)null;
            adapter?.Dispose();
            base.OnDetachedFromWindow();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this._layoutManager = (ScrollableLinearLayoutManager)null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// LinearLayoutManager that applies InitialScrollPosition once, on its first layout pass.
        /// </summary>
        private class ScrollableLinearLayoutManager : LinearLayoutManager
        {
            private bool _layouted;

            public int? InitialScrollPosition { get; set; }

            public ScrollableLinearLayoutManager(Context context)
              : base(context)
            {
            }

            public override void OnLayoutChildren(
              RecyclerView.Recycler recycler,
              RecyclerView.State state)
            {
                // The flag is set on the first pass whether or not a position was given, so a
                // position assigned after the first layout is never applied. The offset is half
                // the view's height: with Height 800 and position 5, item 5 starts 400 pixels
                // below the top edge.
                if (!this._layouted)
                {
                    if (this.InitialScrollPosition.HasValue)
                        this.ScrollToPositionWithOffset(this.InitialScrollPosition.Value, this.Height / 2);
                    this._layouted = true;
                }
                base.OnLayoutChildren(recycler, state);
            }
        }
    }
}
