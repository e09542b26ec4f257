/*
 * A generic list view base that shows one subclass-made item view per position in a vertical
 * linear list and lets subclasses supply each item view and its bindings. Selection state comes in
 * as one bool per position. Setting it turns the true entries into an index list for the adapter.
 * It also records the first selected index on the layout manager, so the first layout pass scrolls
 * that item into view. The adapter and layout manager come from overriding the base factory hooks.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using AndroidX.RecyclerView.Widget;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public abstract class BindableLinearRecyclerView<TItemView> : BindableRecyclerView
        where TItemView : global::Android.Views.View, IBindingOwnerView
    {
		#region Fields

		private bool[] _selections;

        #endregion
		
        #region Abstract

        protected abstract TItemView CreateItemView();

        protected abstract void CreateItemBindings(TItemView itemView);

        #endregion

        #region Properties

        public bool[] Selections
        {
            get { return _selections; }
            set
            {
                _selections = value;
                // The scroll position is only used if the first layout has not happened yet, so
                // assigning selections later updates the highlights without moving the list.
                UpdateSelections();
                SetInitialScrollPosition(value);
            }
        }

        #endregion

        #region Functions

		/// <summary>
		/// Converts the flags to indices, e.g. {false, true, true} becomes [1, 2]. A null array
		/// clears the adapter's selections. If the adapter is not this adapter type, nothing is
		/// sent.
		/// </summary>
		private void UpdateSelections()
        {
			if (_selections == null)
			{
				(Adapter as BindableLinearRecyclerViewAdapter<TItemView>)?.ClearSelections();
			}
			else
			{
				var selections = new List<int>();
				for(int i = 0; i < _selections.Length; i++)
				{
					if (_selections[i])
					{
						selections.Add(i);
                    }
				}

				(Adapter as BindableLinearRecyclerViewAdapter<TItemView>)?.SetSelections(selections);
			}
        }

        private void SetInitialScrollPosition(bool[] selection)
        {
            // With no selections, or with a layout manager other than the one this class creates,
            // no initial scroll is set.
            if (selection == null || GetLayoutManager() is not ScrollableLinearLayoutManager layoutManager)
            {
                return;
            }

            // For {false, false, true} this is 2. If every flag is false it is -1, and any earlier
            // InitialScrollPosition is kept.
            int firstSelectedIndex = Array.FindIndex(selection, selected => selected);
            if(firstSelectedIndex >= 0)
            {
                layoutManager.InitialScrollPosition = firstSelectedIndex;
            }
        }

        protected BindableLinearRecyclerView(Context context) : base(context)
        {
        }

        protected BindableLinearRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected BindableLinearRecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected override BindableRecyclerViewAdapter<TItemView> CreateAdapter()
        {
            return new BindableLinearRecyclerViewAdapter<TItemView>(CreateItemView, CreateItemBindings);
        }

        protected override RecyclerView.LayoutManager CreateLayoutManager()
        {
            return new ScrollableLinearLayoutManager(Context);
        }

        #endregion

        private class ScrollableLinearLayoutManager : LinearLayoutManager
        {
            public int? InitialScrollPosition { get; set; }

			public ScrollableLinearLayoutManager(Context context) : base(context)
            {
            }

            /// <summary>
            /// A one-shot flag, so the initial scroll is applied on the first layout pass only and
            /// later passes lay out normally.
            /// </summary>
            private bool _layouted;

            public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
            {
                if (!_layouted)
                {
                    if (InitialScrollPosition.HasValue)
                    {
                        // Offsets the item's top edge by half the layout manager's height, placing
                        // the selected item around mid-list.
                        ScrollToPositionWithOffset(InitialScrollPosition.Value, Height / 2);
                    }

                    _layouted = true;
				}

                base.OnLayoutChildren(recycler, state);
            }
        }
    }
}
