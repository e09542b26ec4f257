using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Android.Core.Views.Custom
{
	/// <summary>
	/// List view that implements IScrollableView interface.
	/// </summary>
	[Register("dorvaLin.android.core.views.custom.ScrollableListView")]
	public class ScrollableListView : BindableListView, IScrollableListView
	{
		private IScrollHandler _scrollHandler;
		private ListScrollHandlerNotifierTargetBinding _scrollHandlerBinding;

		/// <summary>
		/// Follows this list's scrolling and items for the handler, as the "ListScrollHandler" binding does.
		/// </summary>
		public IScrollHandler ScrollHandler
		{
			get { return _scrollHandler; }
			set
			{
				_scrollHandler = value;
				_scrollHandlerBinding = _scrollHandlerBinding ?? new ListScrollHandlerNotifierTargetBinding(this);
				_scrollHandlerBinding.SetValue(value);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DorvaLin.Android.Core.Views.Custom.ScrollableListView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		public ScrollableListView(Context context) :
			base(context)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DorvaLin.Android.Core.Views.Custom.ScrollableListView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="attrs">Attributes.</param>
		public ScrollableListView(Context context, IAttributeSet attrs) :
			base(context, attrs)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DorvaLin.Android.Core.Views.Custom.ScrollableListView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="attrs">Attributes.</param>
		/// <param name="defStyleAttr">Def style attr.</param>
		public ScrollableListView(Context context, IAttributeSet attrs, int defStyleAttr) :
			base(context, attrs, defStyleAttr)
		{
		}

		/// <summary>
		/// Sets the highlighted item on the list.
		/// </summary>
		/// <param name="itemIndex">Index of the item to be highlighted.</param>
		public void SetHighlightedItem(int itemIndex)
		{
			// A negative index means no highlight, which callers use to clear the selection.
			if (itemIndex < 0)
			{
				ClearHighlightedItem();

				return;
			}

			SetItemChecked(itemIndex, true);
		}

		/// <summary>
		/// Clears the currently highlighted item on the list.
		/// </summary>
		public void ClearHighlightedItem()
		{
			// CheckedItemPosition is -1 when nothing is checked.
			if (CheckedItemPosition > -1)
			{
				SetItemChecked(CheckedItemPosition, false);
			}
		}

		/// <summary>
		/// Tries the get range of displayed items.
		/// </summary>
		/// <returns><c>true</c>, if get displayed items does not return an error, <c>false</c> otherwise.</returns>
		/// <param name="firstDisplayedItemIndex">First displayed item index.</param>
		/// <param name="lastDisplayedItemIndex">Last displayed item index.</param>
		public bool TryGetDisplayedItems(out int firstDisplayedItemIndex, out int lastDisplayedItemIndex)
		{
			firstDisplayedItemIndex = FirstVisiblePosition;
			lastDisplayedItemIndex = LastVisiblePosition;

			// Always succeeds; the positions come straight from the list and are not validated.
			return true;
		}

		/// <summary>
		/// Scrolls the list to the item with a given itemIndex.
		/// </summary>
		/// <param name="itemIndex">Index of the item to which the list should scroll.</param>
		/// <param name="centerItem">Determines the item's vertical placement: If true, the item should be centered; otherwise items should be scrolled to the top.</param>
		public void ScrollToItem(int itemIndex, bool centerItem)
		{
			if (itemIndex < 0)
			{
				return;
			}

			// Before the first layout Height is 0 and the centring offset would be wrong, so the
			// scroll waits until after layout.
			if (Height == 0)
			{
				Post(() => ScrollToItemInternal(itemIndex, centerItem));
			}
			else
			{
				ScrollToItemInternal(itemIndex, centerItem);
			}
		}

		private void ScrollToItemInternal(int itemIndex, bool centerItem)
		{
			var offset = 0;

			if (centerItem)
			{
				var itemHeight = Context.ConvertPointsToPixels(32d);
				// Centres an assumed 32-point row: with a 600 px list and a 64 px row the offset
				// is 268. Math.Max keeps it non-negative when the list is shorter than a row.
				offset = Math.Max(0, (Height - itemHeight) / 2);
			}

			SetSelectionFromTop(itemIndex, offset);
		}
	}
}
