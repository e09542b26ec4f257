/*
 * A bordered, tappable panel that holds an auto-sizing list of dropdown entries shown under a
 * field's value. The constructor builds the list, and SetBindings links it to an
 * IFieldDropdownViewModel. That method can be called again to swap in another model, and the
 * view's visibility, list items and selection command follow the model.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Controls.List;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories.Dropdowns;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Widget.Field.Edit
{
	public sealed class FieldDropdownView : FrameLayout, IBindingOwnerView
	{
		public IMvxBindingContext BindingContext { get; set; }

		private readonly AutoSizeListControl _listView;

		public FieldDropdownView(Context context)
			: base(context)
		{
			Clickable = true;
			Focusable = true;
			// BlocksDescendants keeps focus on this panel instead of letting the list rows inside
			// it take focus.
			DescendantFocusability = DescendantFocusability.BlocksDescendants;

			// The padding is 1 point, converted to pixels for the device, so the background
			// drawable shows as a thin frame around the list.
			int paddingInPixels = Context.ConvertPointsToPixels(1);
			SetPadding(paddingInPixels, paddingInPixels, paddingInPixels, paddingInPixels);
			SetBackgroundResource(Resource.Drawable.Widget_Field_Dropdown_Background);

			_listView = (AutoSizeListControl)LayoutInflater.From(Context).Inflate(Resource.Layout.Control_AutoSizeList, null);
			_listView.ItemSeparatorsVisible = true;
			// Tapping a row only clears keyboard focus here; the selection itself reaches the
			// model through the bound ItemSelectedCommand.
			_listView.ListItemClick += OnItemClick;
			AddView(_listView);
		}

		public void SetBindings(IFieldDropdownViewModel viewModel)
		{
			// After the first call, only the data context is replaced, so the existing bindings
			// move to the new model (or to null) instead of being created a second time.
			if (BindingContext != null)
			{
				((IMvxDataConsumer)BindingContext).DataContext = viewModel;
				return;
			}

			BindingContext = new MvxBindingContext(viewModel);
			var set = this.CreateBindingSet<FieldDropdownView, IFieldDropdownViewModel>();

			set.Bind(this).For(view => view.Visibility).To(vm => vm.Visible).WithConversion("Visibility").OneWay();

			set.Bind(_listView).For(view => view.Items).To(vm => vm.Items).OneWay();
			set.Bind(_listView).For(view => view.ItemSelectedCommand).To(vm => vm.ItemSelectedCommand).OneWay();

			set.Apply();
		}

		private void OnItemClick(IListViewBase listview, BindingOwnerListViewItem listviewitem)
		{
			this.ClearKeyboardFocusOnWindowFromView();
		}

		protected override void OnDetachedFromWindow()
		{
			if (_listView != null)
			{
				_listView.ListItemClick -= OnItemClick;
			}

			base.OnDetachedFromWindow();
		}
	}
}
