/*
 * Shows a list of object-type filter entries for a calendar widget, each row with a caption, an
 * icon and a checkbox. Each constructor inflates the layout and finds the nested list view.
 * SetBindings then creates the binding context, gives the list a new adapter that shares that
 * context, and binds the list's items to the view model's FilterItems. The adapter binds each row
 * to its own item view model, so the checkbox state and the row click go to that item rather than
 * to the whole filter.
 */
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FilterSelector;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Util;
using Android.Widget;

namespace DorvaLin.Android.Core.Views.Widget.Calendar
{
	public class CalendarRecordTypeFilterSelectorAdapter : BindableAdapter<ObjectTypeFilterSelectorItemViewModel>
	{
		public CalendarRecordTypeFilterSelectorAdapter(Context context, IMvxBindingContext bindingContext)
			: base(context, bindingContext)
		{
			ItemTemplateId = Resource.Layout.Widget_Internal_ObjectTypeFilterSelectorItem;
		}

		protected override void SetBindingsForItem(int position, View view, ObjectTypeFilterSelectorItemViewModel itemDataContext)
		{
			// The cast requires the item template's root to be a BindingOwnerListViewItem; each
			// row gets a fresh binding context over its own item view model, so the bindings below
			// resolve against that item.
			var listItem = (BindingOwnerListViewItem)view;
			listItem.BindingContext = new MvxBindingContext(itemDataContext);

			var textLabel = view.FindViewById<TextView>(Resource.Id.objectTypeFilterSelectorItemObjectTypeName);
			var icon = view.FindViewById<ImageView>(Resource.Id.listObjectTypeIconView);
			var selectFilter = view.FindViewById<CheckBox>(Resource.Id.objectTypeFilterSelectorItemObjectTypeCheckBox);

			// The whole row takes clicks, and its Click is bound to OnSelected below.
			listItem.Clickable = true;

			var bindingSet = listItem.CreateBindingSet<BindingOwnerListViewItem, ObjectTypeFilterSelectorItemViewModel>();

			bindingSet.Bind(textLabel)
					  .For(label => label.Text)
					  .To(vm => vm.Caption);

			bindingSet.Bind(icon)
					.For("DrawableName")
					.To(vm => vm.Icon);

			bindingSet.Bind(selectFilter)
					  .For("Checked")
					  .To(vm => vm.IsSelected);

			bindingSet.Bind(listItem)
					  .For("Click")
					  .To(vm => vm.OnSelected);
			bindingSet.Apply();
		}
	}

	[WidgetViewFor(typeof(CalendarRecordTypeFilterSelectorViewModel))]
	public class CalendarRecordTypeFilterSelectorView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView, IScrollableWidgetView, IFillerWidgetView
	{
		private CalendarRecordTypeFilterSelectorListView _listView;

		/// <summary>
		/// Register gives the nested list view a fixed Java name, so the inflated layout can create
		/// it by that name.
		/// </summary>
		[Register("dorvaLin.android.core.views.widget.calendar.CalendarRecordTypeFilterSelectorListView")]
		public class CalendarRecordTypeFilterSelectorListView : BindableListView<ObjectTypeFilterSelectorItemViewModel>
		{
			public CalendarRecordTypeFilterSelectorListView(Context context) : base(context)
			{
			}

			public CalendarRecordTypeFilterSelectorListView(Context context, IAttributeSet attrs) : base(context, attrs)
			{
			}

			public CalendarRecordTypeFilterSelectorListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
			{
			}
		}

		public void SetBindings(WidgetViewModel viewModel)
		{
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

			// This relies on Initialize having already found _listView, which every constructor
			// ensures; the adapter shares this view's binding context.
			_listView.Adapter = new CalendarRecordTypeFilterSelectorAdapter(Context, BindingContext);

			var bindingSet = this.CreateBindingSet<CalendarRecordTypeFilterSelectorView, CalendarRecordTypeFilterSelectorViewModel>();
			bindingSet.Bind(_listView)
					  .For(list => list.ItemsSource)
					  .To(vm => vm.FilterItems);
			bindingSet.Apply();
		}

		public CalendarRecordTypeFilterSelectorView(Context context) : base(context)
		{
			Initialize();
		}

		public CalendarRecordTypeFilterSelectorView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public CalendarRecordTypeFilterSelectorView(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
			Initialize();
		}

		private void Initialize()
		{
			var view = Inflate(Context, Resource.Layout.Widget_List_CalendarRecordTypeFilter, this);

			// Fills the parent's width and takes the height of its content.
			LayoutParameters = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.WrapContent);

			_listView = view.FindViewById<CalendarRecordTypeFilterSelectorListView>(Resource.Id.listView);
		}
	}
}
