/*
 * A multiple-choice selector: a bound list of items plus a toggle-all row with caption and
 * checkbox. Each constructor calls Initialize, which inflates the layout and keeps the list and
 * toggle-all views in fields. SetBindings must come afterwards, because it binds those fields. It
 * creates one binding context, shares it with the list adapter, then binds Items and the
 * toggle-all command, visibility, caption and checked state one way.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ObjectTypeSelector;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal.MultipleChoiceSelector
{
	/// <summary>
	/// Two view model types map to this view; the binding expressions below resolve by property
	/// name, so both need Items, ToggleAllCommand, ToggleAllVisible, ToggleAllCaption and
	/// IsAllSelected.
	/// </summary>
	[WidgetViewFor(typeof(CalendarTypeSelectorViewModel))]
	[WidgetViewFor(typeof(ObjectTypeSelectorViewModel))]
	public class MultipleChoiceSelectorView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView, IScrollableWidgetView
	{
		private MultipleChoiceSelectorListView _listView;
		private RelativeLayout _toggleAllContainer;
		private TextView _toggleAllTextView;
		private CheckBox _toggleAllCheckBox;

		public void SetBindings(WidgetViewModel viewModel)
		{
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
			// The adapter receives the same binding context as the view, and it is attached before
			// ItemsSource is bound so the items reach the new adapter.
			_listView.Adapter = new MultipleChoiceSelectorAdapter(Context, BindingContext);
			
			var set = this.CreateBindingSet<MultipleChoiceSelectorView, ObjectTypeSelectorViewModel>();

			set.Bind(_listView)
				.For(list => list.ItemsSource)
				.To(vm => vm.Items)
				.OneWay();

			// A tap anywhere in the toggle-all container runs ToggleAllCommand; the checkbox
			// inside only mirrors IsAllSelected.
			set.Bind(_toggleAllContainer)
				.For(nameof(Button.Click))
				.To(vm => vm.ToggleAllCommand)
				.OneWay();

			set.Bind(_toggleAllContainer)
				.For(view => view.Visibility)
				.To(vm => vm.ToggleAllVisible)
				.WithConversion("Visibility")
				.OneWay();

			set.Bind(_toggleAllTextView)
				.For(view => view.Text)
				.To(vm => vm.ToggleAllCaption)
				.OneWay();

			set.Bind(_toggleAllCheckBox)
				.For(nameof(CheckBox.Checked))
				.To(vm => vm.IsAllSelected)
				.OneWay();

			set.Apply();
		}

		public MultipleChoiceSelectorView(Context context) : base(context)
		{
			Initialize(context);
		}

		public MultipleChoiceSelectorView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize(context);
		}

		public MultipleChoiceSelectorView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
			defStyleAttr)
		{
			Initialize(context);
		}

		private void Initialize(Context context)
		{
			var rootView = Inflate(context, Resource.Layout.Widget_Internal_MultipleChoiceSelector, this);

			// The selector takes the full width of its parent and only the height of its content.
			LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
			_listView = rootView.FindViewById<MultipleChoiceSelectorListView>(Resource.Id.listView);
			_toggleAllTextView = rootView.FindViewById<TextView>(Resource.Id.multipleChoiceSelectorToggleAllText);
			_toggleAllContainer = rootView.FindViewById<RelativeLayout>(Resource.Id.multipleChoiceSelectorToggleAllContainer);
			_toggleAllCheckBox = rootView.FindViewById<CheckBox>(Resource.Id.multipleChoiceSelectorToggleAllCheckBox);
		}
	}
}
