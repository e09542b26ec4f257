/*
 * A bindable list of mass-data items that checks the Selected item and can scroll it to the middle
 * of the list. UpdateSelection does nothing when no item is selected. Before the first layout,
 * while the height is 0, it posts the work to the view's message queue so it runs after the view
 * is drawn.
 */
namespace DorvaLin.Android.Core.Views.Custom
{
	using System;
	using System.Linq;

	using global::Android.Content;
	using global::Android.Runtime;
	using global::Android.Util;

	using DorvaLin.Android.Core.Views.Bindable;
	using DorvaLin.Core.DSL.ViewModel.Widget.List;

	[Register("dorvaLin.android.core.views.custom.SelectableMassDataListView")]
	public class SelectableMassDataListView : BindableListView<MassDataListItemViewModel>
	{
		public SelectableMassDataListView(Context context)
			: base(context) {}

		public SelectableMassDataListView(Context context, IAttributeSet attrs)
			: base(context, attrs) {}

		public SelectableMassDataListView(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr) {}

		public MassDataListItemViewModel Selected { get; set; }

		public void UpdateSelection(bool scrollToSelection)
		{
			if (NoItemSelected())
			{
				return;
			}

			if (NotDrawnYet())
			{
				UpdateSelectionAfterDrawn(scrollToSelection);
				return;
			}

			UpdateSelectionNow(scrollToSelection);
		}

		private bool NoItemSelected()
		{
			return Selected == null;
		}
		private bool NotDrawnYet()
		{
			return Height == 0;
		}
		private void UpdateSelectionAfterDrawn(bool scrollToSelection)
		{
			Post(() => UpdateSelectionNow(scrollToSelection));
		}
		protected void UpdateSelectionNow(bool scrollToSelection)
		{
			// The selected row is checked here even when scrollToSelection is false.
			var selectedItemPosition = GetSelectedItemPosition();

			if (scrollToSelection)
			{
				// The selected row's top is placed half the view height from the top; for example,
				// a height of 800 puts it 400px down.
				SetSelectionFromTop(selectedItemPosition, Height / 2);
			}
		}

		private Int32 GetSelectedItemPosition()
		{
			// IndexOf compares items with Equals. An item not found in ItemsSource gives -1, and
			// then nothing is checked.
			var index = ItemsSource.Cast<object>().ToList().IndexOf(Selected);

			if (index > -1)
			{
				SetItemChecked(index, true);
			}

			return index;
		}
	}
}
